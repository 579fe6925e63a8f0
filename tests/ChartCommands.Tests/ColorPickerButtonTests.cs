/*
 * Shows a color picker button on a form, opens its drop-down with a click, and reads the hidden
 * Panel property of the DropdownButton base by reflection. It then fires a mouse-up on the panel's
 * first control to pick a swatch. The test checks that the pick replaced the color, raised
 * SelectedColorChanged once and hid the panel.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ChartFX.WinForms.Internal.UI;
using SysaVo.WinForms.Internal;
using Xunit;

namespace ChartCommands.Tests
{
    public class ColorPickerButtonTests
    {
        [Fact]
        public void PickingASwatchSetsTheColorAndClosesThePanel()
        {
            using (Form form = new Form())
            {
                ColorPickerButton button = new ColorPickerButton();
                button.SelectedColor = Color.Red;
                int changes = 0;
                button.SelectedColorChanged += delegate { changes++; };
                form.Controls.Add(button);
                // The form is shown first so the panel can become visible after the click, which
                // the first assertion on the panel relies on.
                form.Show();

                button.PerformClick();

                DropDownForm panel = (DropDownForm)typeof(SysaVo.WinForms.Internal.UI.DropdownButton)
                    .GetProperty("Panel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(button, null);
                Control swatches = panel.Controls[0];
                Assert.True(panel.Visible);

                // The transparent swatch sits at (102, 123), 23 by 25 pixels.
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(swatches, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 114, 136, 0) });

                // The point (114, 136) is inside the swatch: 102 + 12 across and 123 + 13 down,
                // within its 23 by 25 pixels.
                Assert.Equal(Color.Transparent, button.SelectedColor);
                Assert.Equal(1, changes);
                Assert.False(panel.Visible);
            }
        }
    }
}
