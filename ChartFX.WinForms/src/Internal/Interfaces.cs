/*
 * Two contracts. ILinkedExtension ties an extension to a Chart through a settable property.
 * IMouseX receives mouse down, up and move events and returns a bool for each, with IMouseXMethod
 * naming those three methods one to one.
 */
namespace ChartFX.WinForms.Internal
{
    using System.Windows.Forms;

    using SysaVo.WinForms.Internal;

	using ChartFX.WinForms;

    

	#region Interface ILinkedExtension
	
	public interface ILinkedExtension
	{
		///<summary>
		///<para>Gets or sets the Chart object</para>
		///</summary>
		Chart Chart
		{
			get;
			set;
		}
		
	}

	#endregion

    #region Interface IMouseX

    public interface IMouseX
    {
        bool MouseDown(MouseEventArgs e);

        bool MouseUp(MouseEventArgs e);

        bool MouseMove(MouseEventArgs e);
    }

    public enum IMouseXMethod
    {
        MouseDown,
        MouseUp,
        MouseMove,
    };
    #endregion
}
