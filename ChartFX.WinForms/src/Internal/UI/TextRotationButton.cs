/*
 * Drop-down image button for choosing a text rotation angle in degrees, showing two options per
 * row with 16x16 icons cut from a strip bitmap.
 */
namespace ChartFX.WinForms.Internal.UI
{
    internal class TextRotationButton : SysaVo.WinForms.Internal.UI.DropDownImageButton
    {
        public TextRotationButton()
        {
            this.RespectImageSize = true;
            this.ItemsPerRow = 2;

            this.ImageList = new System.Windows.Forms.ImageList();
            this.ImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.ImageList.Images.AddStrip(ChartFX.WinForms.Properties.ImageResources.TextOrientationBitmap);

            // Values are boxed shorts, so code reading them back must unbox to short, because
            // unboxing to int throws; the order 0, 90, -90, -45, 45 follows strip images 0 to 4.
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[0], Value = (short)0 });
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[1], Value = (short)90 });
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[2], Value = (short)-90 });
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[3], Value = (short)-45 });
            this.Items.Add(new SysaVo.WinForms.Internal.UI.DropDownButtonOption { Image = this.ImageList.Images[4], Value = (short)45 });
        }
    }
}
