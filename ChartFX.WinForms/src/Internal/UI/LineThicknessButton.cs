/*
 * Drop-down image button offering line thicknesses 1 to 5, each shown by a 52x15 slice of a strip
 * bitmap.
 */
using System.ComponentModel;

namespace ChartFX.WinForms.Internal.UI
{
    [ToolboxItem(false)]
    public class LineThicknessButton : SysaVo.WinForms.Internal.UI.DropDownImageButton
    {
        public LineThicknessButton()
        {
            this.ImageList = new System.Windows.Forms.ImageList();
            this.ImageList.ImageSize = new System.Drawing.Size(52, 15);
            // The strip must be 15 pixels high and a multiple of 52 wide for AddStrip to split it
            // into these slices.
            this.ImageList.Images.AddStrip(ChartFX.WinForms.Properties.ImageResources.GridLineThicknessBitmap);

            // Values are boxed ints, and each slice index is one less than its thickness; for
            // example, Images[2] is paired with 3.
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[0], Value = 1 });
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[1], Value = 2 });
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[2], Value = 3 });
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[3], Value = 4 });
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[4], Value = 5 });
        }
    }
}
