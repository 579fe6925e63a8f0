using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The chart's action bar (Chart.ActionBar / ActionBarSettings): the data-analysis commands
	/// (grouping, pivoting, filters, views) shown for the data the chart is bound to, and the
	/// state they act on (the chart's transformer and its X axis).
	/// </summary>
	[ToolboxItem(false)]
	public sealed class CollectionState : Control, IPersistable, IPropertyManagerContainer
	{
		private static readonly string[] PropertyNames = new string[] { "Visible" };

		// Not readonly: PropertyManager is a struct, changed in place.
		private SysaVo.WinForms.Internal.PropertyManager propertyManager = new SysaVo.WinForms.Internal.PropertyManager(PropertyNames);
		private readonly ActionToolBar toolBar = new ActionToolBar();
		private IFrameAmbient ambient;
		private DataField pivotingField;

		public CollectionState()
		{
			base.Visible = false;
		}

		private Chart Chart
		{
			get { return ambient == null ? null : ambient.Control as Chart; }
		}

		internal void SetAmbient(IFrameAmbient ambient)
		{
			this.ambient = ambient;
			Chart chart = Chart;
			if (chart != null && toolBar.Commands == null)
				toolBar.Commands = (ICommandCollection)chart.Commands;
		}

		internal void AttachAmbient(IFrameAmbient ambient)
		{
			SetAmbient(ambient);
		}

		/// <summary>The commands the action bar shows.</summary>
		internal ActionToolBar GetToolBar()
		{
			return toolBar;
		}

		/// <summary>The transformer of the data the chart is bound to.</summary>
		internal IDataAnalysisTransformer GetTransformer()
		{
			Chart chart = Chart;
			if (chart == null || !chart.DataSourceSettings.HasDataAnalysisTransformer)
				return null;
			return chart.DataSourceSettings.DataAnalysisTransformer;
		}

		/// <summary>The field the data is currently pivoted on.</summary>
		internal DataField PivotingField
		{
			get { return pivotingField; }
		}

		internal void SetPivotingField(DataField field)
		{
			pivotingField = field;
		}

		/// <summary>The X axis a field moved to grouping is shown on (its bindings cleared).</summary>
		internal object CreateAxis()
		{
			Chart chart = Chart;
			if (chart == null)
				return new AxisX();
			AxisX axis = chart.AxisX;
			axis.Bindings.Clear();
			return axis;
		}

		/// <summary>Brings the shown commands in line with the chart (visibility, pivot field).</summary>
		internal void UpdateState()
		{
			Chart chart = Chart;
			if (chart == null)
				return;
			toolBar.Items.Clear();
			ICommandCollection commands = toolBar.Commands;
			if (commands == null)
				return;
			foreach (CommandId id in new CommandId[] { CommandId.Grouping, CommandId.Pivoting, CommandId.ItemFiltering, CommandId.GroupFiltering, CommandId.DataAnalysisViews })
			{
				ICommand command = commands.GetCommandFromIndex((int)id - (int)CommandId.FirstPredefined);
				if (command != null && command.Visible)
					toolBar.Items.Add(new ToolBarItem(command));
			}
			IDataAnalysisTransformer transformer = GetTransformer();
			if (transformer != null && transformer.Pivoting.Count > 0)
				pivotingField = transformer.Pivoting[0];
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			propertyManager.Save(writer);
			if (propertyManager.ShouldSerialize(writer, 0))
				writer.Write("Visible", Visible);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
			bool visible = Visible;
			if (propertyManager.ShouldSerialize(reader, 0) && reader.Read("Visible", ref visible))
				Visible = propertyManager.Set(visible, 0);
		}

		void IPropertyManagerContainer.ResolveNestedProperties(BinaryWriter savedPropertyManagers, int level, int index, bool reverseOperations, out bool isAnyPropertySet, out bool isAnyPropertyDirty)
		{
			propertyManager.SaveState(savedPropertyManagers, level, index);
			isAnyPropertySet = propertyManager.IsAnySet;
			isAnyPropertyDirty = propertyManager.IsAnyDirty;
		}

		void IPropertyManagerContainer.RestorePropertyManagers(BinaryReader savedPropertyManagers, int level, int index, bool reverseOperations)
		{
			propertyManager.RestoreFromState(savedPropertyManagers, level, index);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			propertyManager.ResetDirty();
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			propertyManager.MakeSetDirty();
		}
	}

	/// <summary>The commands of the action bar.</summary>
	internal sealed class ActionToolBar
	{
		private readonly List<ToolBarItem> items = new List<ToolBarItem>();

		internal ICommandCollection Commands { get; set; }

		internal List<ToolBarItem> Items
		{
			get { return items; }
		}
	}

	/// <summary>One command shown on the action bar.</summary>
	internal sealed class ToolBarItem
	{
		private readonly ICommand command;

		internal ToolBarItem(ICommand command)
		{
			this.command = command;
		}

		internal ICommand Command
		{
			get { return command; }
		}
	}
}
