/*
 * Extension contract: Attach binds the extension to an IContainerX and reports success, and
 * InitializeCommands registers into the command collection. The extension also supplies invisible
 * and context-menu commands, gallery categories, hidden category names and hit-test elements
 * resolved from string arguments.
 */
using System.Collections.Generic;
using SysaVo.WinForms.Internal;
using ChartFX.WinForms.Internal.Galleries;

namespace ChartFX.WinForms.Internal {
	public interface IExtensionX : IExtension {

		bool Attach(IContainerX container);

		ExtensionInfo ExtensionInfo
		{ get; }

		bool InitializeCommands(SysaVo.WinForms.CommandCollection commands);
		IHitTestElement GetUIObjectFromString(string[] argList);

		IEnumerable<ICommand> InvisibleCommands
		{ get; }

		IEnumerable<ICommand> ContextMenuCommands
		{ get; }

		IEnumerable<GalleryCategory> GetGalleryCategories();
		string[] GetHiddenCategories();
	}
}
