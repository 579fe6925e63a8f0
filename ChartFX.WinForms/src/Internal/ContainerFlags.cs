/*
 * Container context bits for designer, runtime and server; IContainerX.Flags returns them.
 */
using System;
namespace ChartFX.WinForms.Internal {

	[Flags]
	public enum ContainerFlags 
	{
		Designer =		0x0001 ,
		Runtime =		0x0002 ,
		Server =			0x0004
	}

}
