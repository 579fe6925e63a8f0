/*
 * Drop-down image button for picking a line dash style, where each option pairs a 33x15 slice of a
 * strip bitmap with a DashStyle value.
 */
using System.ComponentModel;

namespace ChartFX.WinForms.Internal.UI
{
    [ToolboxItem(false)]
    public class LineStyleButton : SysaVo.WinForms.Internal.UI.DropDownImageButton
    {
        public LineStyleButton()
        {
            this.ImageList = new System.Windows.Forms.ImageList();
            // AddStrip cuts the bitmap into images of this size, so the strip must be 15 pixels
            // high and a whole multiple of 33 wide.
            this.ImageList.ImageSize = new System.Drawing.Size(33, 15);
            this.ImageList.Images.AddStrip(ChartFX.WinForms.Properties.ImageResources.GridLineStylesBitmap);

            // Solid is listed first but takes the fifth slice (index 4), while the other styles
            // take slices 0 to 3 in order, so the menu order differs from the strip order.
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[4], Value = System.Drawing.Drawing2D.DashStyle.Solid });
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[0], Value = System.Drawing.Drawing2D.DashStyle.Dash });
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[1], Value = System.Drawing.Drawing2D.DashStyle.DashDot });
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[2], Value = System.Drawing.Drawing2D.DashStyle.DashDotDot });
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[3], Value = System.Drawing.Drawing2D.DashStyle.Dot });
        }
    }
}
