using System;
using System.IO;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// An object whose PropertyManager flags (set and dirty) nest those of its child containers,
	/// so they can be saved, restored and cleared as one tree (see PropertyManager.ContainerCollection).
	/// </summary>
	[CLSCompliant(false)]
	public interface IPropertyManagerContainer
	{
		void ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty);
		void RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations);
		void ResetDirty();
		void MakeSetDirty();
	}
}
