using System;

namespace ChartFX.WinForms.Annotation
{
    /// <summary>
    /// Event argument for annotation events.
    /// </summary>
    public class AnnotationEventArgs : EventArgs
    {
        private AnnotationObject _annotation;
        /// <summary>
        /// Internal so that only this assembly raises annotation events; the annotation is stored
        /// as given, including null.
        /// </summary>
        internal AnnotationEventArgs(AnnotationObject annotation)
        {
            _annotation = annotation;
        }

        /// <summary>
        /// The annotation generating the event.
        /// </summary>
        public AnnotationObject Object {
            get {return _annotation;}
        }
    }

    /// <summary>
    /// Event argument for command events.
    /// </summary>
    public sealed class AnnotationCommandEventArgs : EventArgs {
        private int _command;
        /// <summary>
        /// Internal so that event-raising code can read the flag directly; subscribers change it
        /// only through Handled, and the same instance must reach every subscriber for a mark to
        /// stop further processing.
        /// </summary>
        internal bool IsHandled;

        internal AnnotationCommandEventArgs(int command) {
            _command = command;
            // Every command starts unhandled, so processing continues unless a receiver sets
            // Handled.
            IsHandled = false;
        }

        /// <summary>
        /// The event has been handled.
        /// </summary>
        public bool Handled {
            get {return IsHandled;}
            set {IsHandled = value;}
        }

        /// <summary>
        /// The command identifier.
        /// </summary>
        public int ID {
            get {return _command;}
        }
    }
}
