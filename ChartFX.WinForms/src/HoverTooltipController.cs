/*
 * Shows a hover tooltip over a control, with text that an IMacroExpander builds from the cursor
 * position. TrackMouse receives mouse positions: while no tooltip is visible it starts a timer
 * whose tick shows one after the delay, and once one is visible each move refreshes it
 * immediately. The last text and its source are remembered so an unchanged tooltip is not shown
 * again. ClearTooltip forgets both and stops the timer.
 */
namespace ChartFX.WinForms
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using SysaVo.WinForms.Internal;

    internal sealed class HoverTooltipController : IDisposable
    {
        private ElementOwner m_hw;
        private Control m_owner;
        private string m_strOldTag;
        private IMacroExpander m_strCache;
        private object m_oldTagSource;
        private Timer m_timer;
        private Point m_cursorPrevPos;
        private HighlightSpeed m_speed;

        public HoverTooltipController(Control owner, IMacroExpander strCache)
        {
            m_owner = owner;
            m_strCache = strCache;
            m_hw = new ElementOwner();
            this.SetHighlightSpeed(HighlightSpeed.Fastest);
            m_timer = new Timer();
            m_timer.Tick += OnTimer;
            // The delay is the speed value times the system hover time. The speed is set just
            // above, so a later SetHighlightSpeed does not change this interval.
            m_timer.Interval = (int)this.GetHighlightSpeed() * SystemInformation.MouseHoverTime;
        }


        public Control GetOwner()
        {
            return m_hw.Owner;
        }

        public void SetOwner(Control owner)
        {
            m_hw.Owner = owner;
        }

        public void Dispose()
        {
            m_hw.Dispose();
            m_timer.Dispose();
        }

        public void ShowTooltipText(string str)
        {
            // Compares only against the last text and leaves the remembered source unchanged.
            if (m_strOldTag != str)
            {
                m_strOldTag = str;
                m_hw.Show(str, m_owner, Control.MousePosition);
            }
        }

        public void ClearTooltip()
        {
            // Errors from Hide are ignored, so the finally block always forgets the remembered
            // state and stops the timer.
            try
            {
                m_hw.Hide();
            }
            catch
            {
            }
            finally
            {
                m_oldTagSource = null;
                m_strOldTag = null;
                m_timer.Stop();
            }
        }


        void Show()
        {
            // The expander works in client coordinates, so the screen position is converted first.
            var pt = m_owner.PointToClient(Control.MousePosition);

            FormatStringExpander.MacroExpanderDelegate evaluator;
            object tagSource;

            var tag = m_strCache.ExpandMacro(pt, out evaluator, out tagSource);
            m_strCache.Reset();

            if (!String.IsNullOrEmpty(tag))
            {
                // Shows again when either the source or the text differs from the last display.
                if (!Object.Equals(m_oldTagSource, tagSource) || m_strOldTag != tag)
                {
                    m_oldTagSource = tagSource;
                    m_strOldTag = tag;
                    m_hw.Show(m_owner, tag, evaluator, m_strCache.Matches(tagSource));
                }
            }
            else
                this.ClearTooltip();
        }

        public HighlightSpeed GetHighlightSpeed()
        {
            return m_speed;
        }

        public void SetHighlightSpeed(HighlightSpeed speed)
        {
            m_speed = speed;
        }

        public void TrackMouse(Point pt)
        {
            // A repeated position is ignored, so events without movement do not restart the hover
            // delay.
            if (m_cursorPrevPos == pt)
                return;

            m_cursorPrevPos = pt;
            m_timer.Stop();
            // When nothing can be expanded, any pending display is cancelled and the timer stays
            // stopped.
            if (!m_strCache.IsExpandable)
            {
                m_hw.Cancel();
                return;
            }

            if (!m_hw.IsVisible)
            {
                // wait for the hover delay before showing
                m_timer.Start();
            }
            else
            {
                this.Show();
            }
        }

        void OnTimer(object sender, EventArgs e)
        {
            // Stopping first makes each hover fire only one tick.
            m_timer.Stop();
            this.Show();
        }

        public void Attach(Control ctrl, object connector)
        {
            m_owner = ctrl;
            // If the connector does not implement IMacroExpander, m_strCache becomes null.
            m_strCache = connector as IMacroExpander;
        }

        public void StopTracking()
        {
            this.ClearTooltip();
            m_timer.Stop();
        }
    }
}
