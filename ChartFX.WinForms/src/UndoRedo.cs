using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// The undo history of a chart: each operation the user makes (between BeginOperation and
	/// EndOperation) keeps the chart's state from before and after, so Undo and Redo can go back
	/// and forth between them.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class UndoRedo : IPersistable, IPropertyManagerContainer
	{
		/// <summary>
		/// The state of a chart before and after one operation.
		/// </summary>
		public sealed class ChartState
		{
			internal byte[] Before;
			internal byte[] After;
			internal FileContents Contents;
			internal string Name;

			public override string ToString()
			{
				return Name ?? string.Empty;
			}

			internal void Save(IPersistWriter writer)
			{
				writer.Write("Name", Name);
				writer.WriteEnum("Contents", (ulong)Contents, typeof(FileContents));
				writer.Write("Before", Before == null ? null : Convert.ToBase64String(Before));
				writer.Write("After", After == null ? null : Convert.ToBase64String(After));
			}

			internal void Load(IPersistReader reader)
			{
				bool found;
				string text = null;
				if (reader.Read("Name", ref text))
					Name = text;
				ulong contents = reader.ReadEnum("Contents", typeof(FileContents), out found);
				if (found)
					Contents = (FileContents)contents;
				text = null;
				Before = reader.Read("Before", ref text) && text != null ? Convert.FromBase64String(text) : null;
				text = null;
				After = reader.Read("After", ref text) && text != null ? Convert.FromBase64String(text) : null;
			}
		}

		private static readonly string[] PropertyNames = new string[] { "MaxOperations" };

		private PropertyManager propertyManager = new PropertyManager(PropertyNames, new int[0]);
		private Chart chart;
		private readonly List<ChartState> undoStack = new List<ChartState>();
		private readonly List<ChartState> redoStack = new List<ChartState>();
		private byte[] pending;
		private int depth;
		private bool restoring;

		public UndoRedo()
		{
		}

		internal UndoRedo(Chart chart)
		{
			this.chart = chart;
		}

		internal Chart Chart
		{
			get { return chart; }
			set { chart = value; }
		}

		public bool CanUndo
		{
			get { return undoStack.Count > 0; }
		}

		public bool CanRedo
		{
			get { return redoStack.Count > 0; }
		}

		private FileContents Contents
		{
			get { return chart.TemplateContents | FileContents.Data; }
		}

		/// <summary>
		/// Starts an operation: keeps the state before it. Nested calls share the outer operation.
		/// Returns false when no operation could be started.
		/// </summary>
		public bool BeginOperation()
		{
			if (chart == null || restoring)
				return false;
			if (depth++ == 0)
			{
				Stream stream;
				pending = SaveState(chart, Contents, out stream);
				stream.Close();
			}
			return true;
		}

		/// <summary>
		/// Ends the operation under the given name; a change is kept in the history.
		/// </summary>
		public void EndOperation(string name)
		{
			if (depth == 0 || --depth > 0 || pending == null)
				return;
			ChartState state = new ChartState();
			state.Before = pending;
			state.Contents = Contents;
			state.Name = name;
			Stream stream;
			state.After = SaveState(chart, state.Contents, out stream);
			stream.Close();
			pending = null;
			if (Same(state.Before, state.After))
				return;
			undoStack.Add(state);
			redoStack.Clear();
		}

		public void CancelOperation()
		{
			if (depth > 0 && --depth == 0)
				pending = null;
		}

		public void Undo()
		{
			if (!CanUndo)
				return;
			ChartState state = undoStack[undoStack.Count - 1];
			undoStack.RemoveAt(undoStack.Count - 1);
			Apply(state.Before, state.Contents);
			redoStack.Add(state);
		}

		public void Redo()
		{
			if (!CanRedo)
				return;
			ChartState state = redoStack[redoStack.Count - 1];
			redoStack.RemoveAt(redoStack.Count - 1);
			Apply(state.After, state.Contents);
			undoStack.Add(state);
		}

		public void ClearHistory()
		{
			undoStack.Clear();
			redoStack.Clear();
			pending = null;
			depth = 0;
		}

		private void Apply(byte[] data, FileContents contents)
		{
			restoring = true;
			try
			{
				Load(chart, data, contents);
			}
			finally
			{
				restoring = false;
			}
		}

		private static bool Same(byte[] a, byte[] b)
		{
			if (a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i])
					return false;
			}
			return true;
		}

		private static void Load(Chart chart, byte[] data, FileContents contents)
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				IPersistReader reader = new PersistBinaryRead(stream);
				reader.FileContents = (int)contents;
				chart.LoadFromReader(reader);
				((IDisposable)reader).Dispose();
			}
		}

		/// <summary>
		/// The chart's settings of the given contents as bytes; stream holds them too and is closed
		/// by the caller.
		/// </summary>
		internal static byte[] SaveState(Chart chart, FileContents contents, out Stream stream)
		{
			MemoryStream memory = new MemoryStream();
			IPersistWriter writer = new PersistBinaryWrite(memory);
			chart.PersistToMemory(writer, contents, false);
			((IDisposable)writer).Dispose();
			byte[] data = memory.ToArray();
			stream = new MemoryStream(data);
			return data;
		}

		/// <summary>
		/// The state that goes from stateData (taken by SaveState) to the chart's current
		/// settings; null when nothing changed.
		/// </summary>
		internal static ChartState CreateState(Chart chart, FileContents contents, Stream stateStream, byte[] stateData, bool keepStream)
		{
			Stream after;
			ChartState state = new ChartState();
			state.Before = stateData;
			state.After = SaveState(chart, contents, out after);
			state.Contents = contents;
			after.Close();
			if (Same(state.Before, state.After))
				return null;
			return state;
		}

		/// <summary>
		/// Puts the chart back to the settings it had before the state's change.
		/// </summary>
		internal static void RestoreState(Chart chart, ChartState state)
		{
			if (state == null)
				return;
			Load(chart, state.Before, state.Contents);
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			propertyManager.Save(writer);
		}

		void IPersistable.Load(IPersistReader reader)
		{
			propertyManager.Load(reader);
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
}
