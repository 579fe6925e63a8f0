/*
 * Releases the drawing resources held per slot, and yields the plot rectangles to paint as a
 * hand-built enumerator state machine. ElementDisposer walks every slot and disposes whichever
 * brush, pens and font it holds. PaneRectangleEnumerator yields the whole plot area when there are
 * no panes; otherwise it yields one rectangle per pane whose proportion is nonzero. Its state
 * field decides what the next MoveNext call does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using ChartFX.WinForms.Internal;
namespace ChartFX.WinForms
{
    internal sealed partial class SeriesPainter : PaintMarkBase {
        private sealed partial class ElementDisposer : IDisposable {
            /// <summary>
            /// Each of the four resources is disposed only if set, so partly filled slots are fine;
            /// the fields keep their references afterwards.
            /// </summary>
            private void DisposeElement(int index) {
                if (slots[index].fillBrush != null) {
                    slots[index].fillBrush.Dispose();
                }
                if (slots[index].borderPen != null) {
                    slots[index].borderPen.Dispose();
                }
                if (slots[index].markerPen != null) {
                    slots[index].markerPen.Dispose();
                }
                if (slots[index].markerFont != null) {
                    slots[index].markerFont.Dispose();
                }
            }
            /// <summary>
            /// Visits slots in index order; slots must be non-null.
            /// </summary>
            public void Dispose() {
                for (int index = 0; index < slots.Length; index++) {
                    this.DisposeElement(index);
                }
            }
        }
        private sealed partial class PaneRectangleEnumerator : IEnumerable<Rectangle>, IEnumerator<Rectangle> {
            [DebuggerHidden]
            IEnumerator<Rectangle> IEnumerable<Rectangle>.GetEnumerator() {
                PaneRectangleEnumerator enumerator;
                // Reuses this instance only on the creating thread before any enumeration has
                // begun (state -2); otherwise a fresh one starts at state 0, so separate loops
                // never share a position.
                if (Thread.CurrentThread.ManagedThreadId == initialThreadId && state == -2) {
                    state = 0;
                    enumerator = this;
                } else {
                    enumerator = new PaneRectangleEnumerator(0);
                }
                // Copies the stored arguments into the working fields, so each enumeration starts
                // from them.
                enumerator.panes = panesArgument;
                enumerator.scaleInfo = scaleInfoArgument;
                return enumerator;
            }
            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator() {
                return ((IEnumerable<Rectangle>)this).GetEnumerator();
            }
            /// <summary>
            /// States: 0 start, 1 plot area yielded, 2 walking panes, 3 pane rectangle yielded, -1
            /// finished. With panes null, the first call returns the plot-area bounds and the
            /// second returns false.
            /// </summary>
            bool IEnumerator.MoveNext() {
                bool handled = false;
                try {
                    switch (state) {
                    case 0:
                        // Marked finished first, so an exception below leaves the enumerator done.
                        state = -1;
                        if (panes == null) {
                            current = scaleInfo.m_plotAreaBounds;
                            state = 1;
                            handled = true;
                            return true;
                        }
                        this.paneEnumerator = panes.GetEnumerator();
                        state = 2;
                        break;
                    case 1:
                        state = -1;
                        handled = true;
                        return false;
                    case 3:
                        state = 2;
                        break;
                    default:
                        handled = true;
                        return false;
                    }
                    while (this.paneEnumerator.MoveNext()) {
                        pane = this.paneEnumerator.Current;
                        // Panes with zero proportion get no rectangle and are skipped.
                        if (pane.Proportion != 0d) {
                            current = pane.GetPlotRectangle(scaleInfo);
                            state = 3;
                            handled = true;
                            return true;
                        }
                    }
                    this.DisposeEnumerator();
                    handled = true;
                    return false;
                } finally {
                    // handled is still false only when an exception escapes, so the fault cleanup
                    // runs just then.
                    if (!handled) {
                        this.DisposeOnFault();
                    }
                }
            }
            Rectangle IEnumerator<Rectangle>.Current {
                [DebuggerHidden]
                get {
                    return current;
                }
            }
            [DebuggerHidden]
            void IEnumerator.Reset() {
                // Restarting is unsupported; call GetEnumerator again instead.
                throw new NotSupportedException();
            }
            void IDisposable.Dispose() {
                // Only states 2 and 3 hold an open pane enumerator.
                if (state == 2 || state == 3) {
                    this.DisposeEnumerator();
                }
            }
            object IEnumerator.Current {
                [DebuggerHidden]
                get {
                    return current;
                }
            }
            [DebuggerHidden]
            public PaneRectangleEnumerator(int initialState) {
                state = initialState;
                initialThreadId = Thread.CurrentThread.ManagedThreadId;
            }
            private void DisposeEnumerator() {
                // Set to finished before disposing, so any later MoveNext returns false.
                state = -1;
                if (this.paneEnumerator != null) {
                    this.paneEnumerator.Dispose();
                }
            }
        }
    }
}
