/*
 * Supplies a designer toolbox entry that, when dropped onto a form, first adds references to the
 * assemblies the chart relies on and then has the designer host create one Chart component,
 * returned as a single-element array.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;

namespace ChartFX.WinForms {
	[Serializable()]
	public class ChartToolboxItem : System.Drawing.Design.ToolboxItem {
		public ChartToolboxItem( Type tooltype )
			: base( tooltype ) {
		}

		/// <summary>
		/// Restores the item's state through the base class when the toolbox rebuilds it from
		/// serialized data.
		/// </summary>
		protected ChartToolboxItem( SerializationInfo info, StreamingContext context )
		{
			Deserialize( info, context );
		}

		protected override System.ComponentModel.IComponent[] CreateComponentsCore( System.ComponentModel.Design.IDesignerHost host )
		{
			System.ComponentModel.Design.ITypeResolutionService typeResolution =
				host.GetService( typeof( System.ComponentModel.Design.ITypeResolutionService ) ) as System.ComponentModel.Design.ITypeResolutionService;

			// These references are added before creation so the project being designed can resolve
			// the types the chart and its generated code use.
			typeResolution.ReferenceAssembly( typeof( SysaVo.WinForms.Internal.IPersistBase ).Assembly.GetName() );
			typeResolution.ReferenceAssembly( typeof( SysaVo.WinForms.Data.DataField ).Assembly.GetName() );
			typeResolution.ReferenceAssembly( typeof( Chart ).Assembly.GetName() );
			typeResolution.ReferenceAssembly( typeof( ChartFX.WinForms.Adornments.SimpleBorder ).Assembly.GetName() );

			System.ComponentModel.IComponent component = host.CreateComponent( typeof( Chart ) );

			return new System.ComponentModel.IComponent[] { component };
		}
	}
}
