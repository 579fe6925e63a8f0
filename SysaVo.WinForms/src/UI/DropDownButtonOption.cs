using System.Drawing;

namespace SysaVo.WinForms.Internal.UI
{
    /// <summary>
    /// One selectable entry in the drop-down, holding an image, text and the value reported as the
    /// selection.
    /// </summary>
    public class DropDownButtonOption
    {
        private Image image;
        private string text;
        private object value;

        /// <summary>
        /// Gets or satets the image associated with the option.
        /// </summary>
        public Image Image { get { return this.image; } set { this.image = value; } }

        /// <summary>
        /// Gets or sets the option text.
        /// </summary>
        public string Text { get { return this.text; } set { this.text = value; } }

        /// <summary>
        /// Gets or sets the option value.
        /// </summary>
        public object Value { get { return this.value; } set { this.value = value; } }
    }
}
