/*
 * Animates a credits sequence over a chart: a WinForms timer periodically spawns text labels at
 * the chart centre, moves and enlarges them each tick while fading them out, and asks the parent
 * to repaint. Tick mutates the shared label list and SeriesIndex, and Paint later walks the same
 * list and draws each label through FloatingLabel.Draw. The first tick comes after TimerInterval,
 * after which the timer runs every baseInterval milliseconds until Dispose stops it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ChartFX.WinForms;
using SysaVo.WinForms;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
    /// <summary>
    /// Animated credits overlay drawn on top of the chart.
    /// </summary>
    internal class CreditsOverlay : IDisposable, IOverlayItem
    {
        /// <summary>
        /// Delay before the first tick only, since Tick sets the interval to baseInterval.
        /// </summary>
        public const int TimerInterval = 30000; // 30 secs
        /// <summary>
        /// Ticks between two new labels; at baseInterval that is 50 × 80 ms = 4 s.
        /// </summary>
        private const int pointStep = 50;
        /// <summary>
        /// Multiplier on pointStep applied only while SeriesIndex is 1, so the second label waits
        /// twice as long.
        /// </summary>
        private const int newDelay = 2;
        private const int baseInterval = 80;
        private const float contentsInitialSize = 12;

        // external items
        private IAmbient _ambient;
        private Control _parent;

        // local items
        private List<FloatingLabel> _frags = new List<FloatingLabel>();
        private Timer _timer;
        private int _age = 0;
        /// <summary>
        /// Set once from the parent size at construction; every label moves out from this point and
        /// its triangle points back to it.
        /// </summary>
        public PointF Center;
        /// <summary>
        /// Index of the next label to add; it picks the text, angle and colour, and only index 0
        /// gives a settled label.
        /// </summary>
        public int SeriesIndex;

        /// <summary>
        /// Entry 0 is used only for the first label; every later label cycles through entries 1
        /// onward.
        /// </summary>
        private static string[] nameTable = { "The\nChartFX\nTeam", "AlexK", "BrunoS", "CarlaD", "DanteV", "EmmaL", "FinnO", "GretaW", "HugoN", "IrisB" };
        /// <summary>
        /// Each entry is a fraction of a full turn in twelfths; the table has 12 entries, so angles
        /// repeat every 12 labels.
        /// </summary>
        private static double[] positionTable = { 8d, 6d, 10d, 4d, 1d, 7d, 11d, 3d, 5d, 2d, 9d, 0d };

        public CreditsOverlay(Control parent, IAmbient ambient)
        {
            _parent = parent;
            _ambient = ambient;
            Center = new Point(_parent.Width / 2, _parent.Height / 2);

            _timer = new Timer();
            _timer.Tick += new EventHandler(Tick);
            // The interval drops to baseInterval inside Tick, so this value only delays the first
            // tick.
            _timer.Interval = TimerInterval;
            _timer.Start();

            _age = 0;
        }

        private void addFrags()
        {
            FloatingLabel label = new FloatingLabel();
            // Only the first label is settled: it stays at Center and draws no triangles.
            label.SetSettled(SeriesIndex == 0);
            label.SetTextColor(((IDisplayAmbient)_ambient).GetElementColor(ElementColor.PointLabels));
            label.SetTriangleColor(_ambient.GetDefaultSeriesColor(SeriesIndex));
            label.SetPosition(Center);
            // Example: SeriesIndex 10 picks entry 1 + (9 % 9) = 1, the same as SeriesIndex 1.
            label.SetText(SeriesIndex == 0 ? nameTable[0] : nameTable[1 + ((SeriesIndex - 1) % (nameTable.Length - 1))]);
            // Example: SeriesIndex 1 reads 6, giving 2π·6/12 = π; MoveLabel then moves it along
            // +Y, straight down on screen.
            label.SetAngle(2 * System.Math.PI * (double)(positionTable[SeriesIndex % positionTable.Length] / 12.0));
            SeriesIndex++;
            _frags.Add(label);
        }

       
        private void Tick(object sender, EventArgs e)
        {
            // Number of ticks between two new labels.
            int newPerCycle = pointStep;
            // True only between adding the first and second label.
            if (SeriesIndex == 1)
                newPerCycle *= newDelay;

            List<int> toDel = new List<int>();

            // Labels that reached zero opacity on an earlier move are collected here instead of
            // moved.
            for (int i = 0; i < _frags.Count; i++)
            {
                FloatingLabel f = _frags[i];
                if (f.GetOpacity() != 0)
                    f.MoveLabel(Center);
                else
                    toDel.Add(i);
            }
            
            // Indices were collected in ascending order, so removing from the end keeps the
            // remaining indices valid.
            for (int i = toDel.Count - 1; i >= 0; --i)
            {
                _frags.RemoveAt(toDel[i]);
            }

            // At age 0 this adds the first label at once; with SeriesIndex 1 the next add is at
            // age 100, then every 50 ticks after that.
            if ((_age % newPerCycle) == 0)
            {
                addFrags();
            }

            _age++;
            _parent.Refresh();
            _timer.Interval = baseInterval;        
        }

        public void Paint(IGraphicsEx graphics)
        {
            // The parent must be a Chart, or this cast throws.
            WatermarkRenderer.DrawWatermark(graphics, (Chart)_parent, 0.4f);
            graphics.Smooth = SmoothFlags.Antialias | SmoothFlags.TextAntiAlias | SmoothFlags.Highquality;

            StringFormat sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = StringAlignment.Center;

            // The font is created for each paint and disposed after all labels are drawn; labels
            // scale it through the transform.
            using (Font font = new Font("Script MT Bold", contentsInitialSize))
            {
                foreach (FloatingLabel element in _frags)
                    element.Draw(graphics, font, sf, Center);
            }

            sf.Dispose();
            ((IDisposable)graphics).Dispose();
        }

        /// <summary>
        /// Always reports true; assignments are ignored.
        /// </summary>
        bool IOverlayItem.DrawingAsOverlay
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

#region IDisposable Members

        public void Dispose()
		{
            // Stopping first prevents further Tick calls, which would touch the parent and labels
            // after disposal.
            _timer.Stop();
            _timer.Dispose();
		}

#endregion

        /// <summary>
        /// Describes a text label that drifts out from the middle of the chart.
        /// </summary>
        private class FloatingLabel
        {
            /// <summary>
            /// Used as the scale increment per move, so scale grows by 0.05 each tick.
            /// </summary>
            public const float FadeStep = 0.05f;
            /// <summary>
            /// Number of moves made; it drives distance, shadow offset and fading.
            /// </summary>
            private int step;
            private float scale;
            private double angle;
            private PointF position;
            private string text;
            private Color triangleColor;
            private Color textColor;
            private int opacity;
            private bool settled;


            #region Properties
            public float GetScale()
            {
                return scale;
            }

            public void SetScale(float value)
            {
                scale = value;
            }

            public double GetAngle()
            {
                return angle;
            }

            public void SetAngle(double value)
            {
                angle = value;
            }

            public PointF GetPosition()
            {
                return position;
            }

            public void SetPosition(PointF value)
            {
                position = value;
            }

            public string GetText()
            {
                return text;
            }

            public void SetText(string value)
            {
                text = value;
            }

            public Color GetTriangleColor()
            {
                return triangleColor;
            }

            public void SetTriangleColor(Color value)
            {
                triangleColor = value;
            }

            public Color GetTextColor()
            {
                return textColor;
            }

            public void SetTextColor(Color value)
            {
                textColor = value;
            }

            public int GetOpacity()
            {
                // A value of 0 is fully transparent while a value of 255 is fully opaque
                return opacity;
            }

            private void SetOpacity(int value)
            {
                opacity = value;
            }

            public bool IsSettled()
            {
                return settled;
            }

            public void SetSettled(bool value)
            {
                settled = value;
            }

            #endregion

            /// <summary>
            /// A new label starts fully opaque and at scale 0.05, so its text first appears very
            /// small.
            /// </summary>
            public FloatingLabel()
            {
                SetOpacity(255);
                SetScale(FadeStep);
            }

            /// <summary>
            /// Move point for next step.
            /// </summary>
            public void MoveLabel(PointF center)
            {
                if (!IsSettled())
                {
                    // The distance from the centre is 2 × step along the angle, with angle 0
                    // pointing up because Y is Center.Y minus cosine.
                    SetPosition(new PointF(
                        (float)(center.X + System.Math.Sin(GetAngle()) * step * 2),
                        (float)(center.Y - System.Math.Cos(GetAngle()) * step * 2)));
                }

                step++;
                SetScale(GetScale() + FadeStep);
                // Example: at step 100 opacity is 255 − 150 = 105; at step 170 it reaches 0 and
                // the next Tick removes the label, when its scale is 8.55.
                SetOpacity(255 - System.Math.Min((3 * step) / 2, 255));
            }

            public void Draw(IGraphicsEx graphics, Font font, StringFormat sf, PointF point)
            {
                Matrix mtx = graphics.Transform;
                // The scale is appended to the current transform, which is saved above and
                // restored at the end.
                graphics.ScaleTransform(GetScale(), GetScale(), System.Drawing.Drawing2D.MatrixOrder.Append);
                PointF p = GetPosition();
                // Coordinates are divided by the scale so they land at their unscaled screen
                // positions after the transform, while the text grows.
                p.X /= GetScale();
                p.Y /= GetScale();
                point.X /= GetScale();
                point.Y /= GetScale();
                SizeF titleSize = graphics.MeasureString(GetText(), font, 0, false);
                PointF labelPoint = p;
                // Shadow copy offset by step in scaled units, so it drifts further from the label
                // as it ages.
                labelPoint.X = p.X + step;
                labelPoint.Y = p.Y + step;
                // text color
                SolidBrush brush = new SolidBrush(Color.FromArgb(GetOpacity() / 4, GetTextColor()));

                // Shadow triangle and shadow text use a quarter of the opacity and are drawn
                // first, so the main label covers them.
                if (!IsSettled())
                {
                    PointF[] tri = new PointF[3];
                    tri[0] = new PointF(labelPoint.X - (titleSize.Width / 2), labelPoint.Y + (titleSize.Height / 4));
                    tri[1] = new PointF(labelPoint.X + (titleSize.Width / 2), labelPoint.Y + (titleSize.Height / 4));
                    tri[2] = new PointF(point.X, point.Y);
                    graphics.PaintPolygon(brush, null, tri);
                }

                graphics.DrawString(GetText(), font, brush, labelPoint.X, labelPoint.Y, sf);
                brush.Dispose();

                if (!IsSettled())
                {
                    // Main triangle from the label base to the centre, at half opacity.
                    SolidBrush bgBrush = new SolidBrush(Color.FromArgb(GetOpacity() / 2, GetTriangleColor()));
                    PointF[] tri2 = new PointF[3];
                    tri2[0] = new PointF(p.X - (titleSize.Width / 2), p.Y + (titleSize.Height / 4));
                    tri2[1] = new PointF(p.X + (titleSize.Width / 2), p.Y + (titleSize.Height / 4));
                    tri2[2] = new PointF(point.X, point.Y);
                    graphics.PaintPolygon(bgBrush, null, tri2);
                    bgBrush.Dispose();
                }

                // The main text is drawn last at full current opacity, on top of both triangles.
                SolidBrush brs = new SolidBrush(Color.FromArgb(GetOpacity(), GetTextColor()));
                graphics.DrawString(GetText(), font, brs, p.X, p.Y, sf);
                brs.Dispose();

                // Restoring the saved transform keeps the scale from piling up across labels drawn
                // in the same paint.
                graphics.Transform = mtx;
            }
        }
    }
}
