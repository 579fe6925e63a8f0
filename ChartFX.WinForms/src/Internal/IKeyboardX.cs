using System.Windows.Forms;

namespace ChartFX.WinForms.Internal {
	/// <summary>
	/// Key handlers return true to mark the key as handled.
	/// </summary>
	public interface IKeyboardX {

		// Always observe of IKeyboardX on a IContainerX is NULL. Don't assume it
		// is not (because IContainerX doesn't care you pass it a IKeyboardX, or not).
		// Container must get WM_KEY* events and preprocess them with IKeyboardX methods.
		// If IKeyboardX methods return true, events must not be passed forward (event
		// handled). If they return false, event must be handled in the old manner (forward to
		// get to further processing code).
		bool KeyDown(KeyEventArgs e);
		// Same as above, but for WM_KEYUP message.
		bool KeyUp(KeyEventArgs e);

		// Container window GOT or lost focus, if focus is true o else focus false.
		bool SetFocus(bool focus);

	}

	/// <summary>
	/// Tags used to dispatch calls to the IKeyboardX methods.
	/// </summary>
	public enum IKeyboardXMethod {
		KeyDown,
		KeyUp,
		SetFocus
	}
}
