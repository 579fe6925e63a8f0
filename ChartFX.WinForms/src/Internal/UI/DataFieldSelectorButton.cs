/*
 * Lists a collection of data fields in a drop-down button, each with a 16x16 icon picked by field
 * kind from one bitmap strip. Replacing the collection rebuilds the items, and picking one copies
 * its icon and text onto the button face.
 */
using System.Windows.Forms;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal.UI;
using ChartFX.WinForms.Properties;
using SysaVo.WinForms.Data;
using System.Drawing;

namespace ChartFX.WinForms.Internal.UI
{
    internal class DataFieldSelectorButton : DropDownImageButton
    {
        private DataFieldCollection m_dataProvider;

        public DataFieldSelectorButton()
        {
            RespectImageSize = true;
            ImageList = new ImageList();
            ImageList.ImageSize = new Size(16, 16);
            // AddStrip cuts the strip by ImageSize, so the size must be set before this call.
            ImageList.Images.AddStrip(ImageResources.DataFieldTypeBitmap);
        }

        protected override void OnSelectedValueChanged(object sender)
        {
            var option = SelectedItem;
            if (option != null)
            {
                ButtonImage = option.Image;
                Text = option.Text;
            }
            base.OnSelectedValueChanged(sender);
            // Repaint after the base handler so the new image and text show.
            Invalidate();
        }

        public DataFieldCollection GetDataFields()
        {
            return m_dataProvider;
        }

        public void SetDataFields(DataFieldCollection value)
        {
            m_dataProvider = value;
            UpdateItems();
        }

        private void UpdateItems()
        {
            // Clearing first means a null collection leaves an empty list.
            Items.Clear();
            if (GetDataFields() == null)
            {
                return;
            }
            foreach (var field in GetDataFields())
            {
                var option = new DropDownButtonOption();
                option.Text = field.DisplayName;
                option.Value = field;
                // The kind value is used directly as an index into the strip's images.
                int index = DataFieldChartExtensions.GetDataFieldKind(field);
                option.Image = ImageList.Images[index];
                Items.Add(option);
            }
        }

    }
}
