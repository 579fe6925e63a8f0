/*
 * Builds and runs a dockable annotation toolbar. It creates a command collection and a toolbar
 * showing a fixed list of command ids, routes their command events to the owning Annotations
 * object and its annotation list, and keeps the commands' enabled, checked and selected states in
 * step with the current selection. A host chart connects it with AttachToContainer, which adds the
 * bar and syncs the toggle command that AddToolBarCommand may have placed among a chart command's
 * sub-commands; DetachFromContainer undoes both. Persistence stores one "ToolBar" entry plus the
 * nested toolbar, and loading a toolbar that has no items rebuilds its commands and items.
 */
namespace ChartFX.WinForms.Annotation
{
	using System;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.IO;
	using System.Drawing.Drawing2D;
	using System.Resources;
	using System.Windows.Forms;

	using SysaVo.WinForms;
	using SysaVo.WinForms.Internal;
	using static SysaVo.WinForms.Internal.PropertyManager;
	using PropertyManager = SysaVo.WinForms.Internal.PropertyManager;

	using ChartFX.WinForms.Internal;

	internal class AnnotationToolBar :  IPropertyManagerContainer, IPersistable
	{
		#region private fields

		/// <summary>
		/// The single property key; LoadToolBarState passes Constants.None (0) as its index when
		/// asking whether the entry should be read.
		/// </summary>
		static readonly string[] ToolBarAttrs = new string[] { "ToolBar" };

		/// <summary>
		/// Holds persisted state for ToolBarAttrs, created with a one-element int array to match
		/// the single key.
		/// </summary>
		PropertyManager theProps = new PropertyManager(ToolBarAttrs, new int[1]);

		DockableToolBar   theToolBar;
		CommandCollection theCommands;

		Annotations       theParent;
		IContainerX       theChart;
		int               lastAnnoResId;

		/// <summary>
		/// Indexed by the sub-command of AnnCommandID.FirstCommand: ToolCommandEvent picks
		/// annotationTypes[e.nID2] as the type for new objects, and UpdateCommandStates maps the
		/// current type back to FirstCommand + index to check the tool. For example, sub-command 3
		/// gives AnnotationArrow, and sub-command 0 gives null.
		/// </summary>
		Type[] annotationTypes = new Type[]
		{
			null,
			typeof (AnnotationRectangle),
			typeof (AnnotationCircle),
			typeof (AnnotationArrow),
			typeof (AnnotationArc),
			typeof (AnnotationPicture),
			typeof (AnnotationText),
			typeof (AnnotationBalloon),
			typeof (AnnotationPolygon)
		};

		#endregion

		#region private types
	
		private static class Constants
		{
			public const int None  = 0;
		}

		#endregion

		#region Persistance

		/// <summary>
		/// Lists the nested persistable objects, here only theToolBar at index 0, so the save,
		/// restore and dirty-flag methods can hand them to the container collection in one form.
		/// </summary>
		private ContainerCollection ContainedObjects()
		{
			ContainerCollection objects = new ContainerCollection(1);
			objects.Add((IPropertyManagerContainer) theToolBar, 0);
			return objects;
		}

		/// <summary>
		/// Writes this object's properties first, then the toolbar's nested properties one indent
		/// level deeper; both default flags start false and are then updated by reference in the
		/// nested pass.
		/// </summary>
		protected virtual void SaveNestedState(System.IO.BinaryWriter w, int indentLevel, int iFullVersion, 
													   bool bClear, out bool bDefaults, out bool bAllDefaults)
		{
			theProps.SaveState(w, indentLevel, iFullVersion);
			bDefaults = bAllDefaults = false;
			ContainedObjects().ResolveNestedProperties(ref theProps, w, indentLevel+1, 0, bClear, ref bDefaults, ref bAllDefaults);
		}

		void IPropertyManagerContainer.ResolveNestedProperties(System.IO.BinaryWriter w, int indentLevel, int iFullVersion, 
															   bool bClear, out bool bDefaults, out bool bAllDefaults)
		{
			SaveNestedState(w, indentLevel, iFullVersion,bClear, out bDefaults, out bAllDefaults);
		}

		/// <summary>
		/// Reads in the same order SaveNestedState writes: own properties first, then the toolbar
		/// at indentLevel + 1. Changing one order requires changing the other.
		/// </summary>
		protected virtual void RestoreNestedState(System.IO.BinaryReader rdr, int indentLevel, int iKeysVersion, bool bFull)
		{
			theProps.RestoreFromState(rdr, indentLevel, iKeysVersion);
			ContainedObjects().RestorePropertyManagers(ref theProps, rdr, indentLevel + 1, 0, bFull);
		}

		void IPropertyManagerContainer.RestorePropertyManagers(System.IO.BinaryReader rdr, int indentLevel, int iKeysVersion, bool bFull)
		{
			RestoreNestedState(rdr, indentLevel, iKeysVersion, bFull);
		}

		/// <summary>
		/// Clears the dirty state of this object's properties and the nested toolbar through the
		/// container collection.
		/// </summary>
		protected virtual void ResetDirtyCore()
		{
			ContainedObjects().ResetDirty(ref theProps);
		}

		void IPropertyManagerContainer.ResetDirty()
		{
			ResetDirtyCore();
		}

		/// <summary>
		/// Marks this object's properties and the nested toolbar as dirty through the container
		/// collection.
		/// </summary>
		protected virtual void MarkDirtyCore()
		{
			ContainedObjects().MakeSetDirty(ref theProps);
		}

		void IPropertyManagerContainer.MakeSetDirty()
		{
			MarkDirtyCore();
		}

		void IPersistable.Save(IPersistWriter writer)
		{
			this.SaveToolBarState(writer);
		}

		/// <summary>
		/// Writes the property manager before the toolbar object; LoadToolBarState reads them back
		/// in the same order.
		/// </summary>
		protected virtual void SaveToolBarState(IPersistWriter writer)
		{
			theProps.Save(writer);

			writer.WriteObject("ToolBar", theToolBar, typeof (DockableToolBar) );
		}

		void IPersistable.Load(IPersistReader reader)
		{
			this.LoadToolBarState(reader);
		}

		protected virtual void LoadToolBarState(IPersistReader reader)
		{
			theProps.Load(reader);

			PersistableStyle style = reader.Style;
			// When bit 1 of the reader style is clear, internals are loaded; in that case a
			// toolbar absent from the stream is dropped instead of kept.
			bool    bLoadInternals = ((int) style & 1) == 0;
			
			bool bRead = false;

			if (theProps.ShouldSerialize(reader, Constants.None))
			{
				// The current toolbar is passed in as the existing instance; theToolBar is
				// replaced only when bRead reports that the object was actually read.
				DockableToolBar toolBar = (DockableToolBar) reader.ReadObject("ToolBar", theToolBar, typeof (DockableToolBar), out bRead);

				if (bRead)
					theToolBar = toolBar;
			}

			// With internals loaded and no toolbar read, theToolBar becomes null, so LinkReplica
			// returns early and GetToolBar returns null.
			if (bLoadInternals && !bRead)
				theToolBar = null;

			LinkReplica(reader);
		}

		/// <summary>
		/// Reconnects a loaded toolbar. If it has no items, this object adopts the toolbar's
		/// command collection. InitMainMenu runs only when that collection is non-null and differs
		/// from the previous one, hooking handlers and resources to it; InitToolBar then fills the
		/// items from the fixed id list. The visibility handler is attached in every case where a
		/// toolbar exists.
		/// </summary>
		private void LinkReplica(IPersistReader reader)
		{
			if (theToolBar == null)
				return;

			if (!theToolBar.InnerToolBar.HasItems)
			{
				CommandCollection oldCmds = theCommands;
				theCommands = theToolBar.Commands;

				if (theCommands != null && oldCmds != theCommands)
					InitMainMenu();

				InitToolBar();
			}

			theToolBar.VisibleChanged += new EventHandler(ToolBarVisibleChanged);
		}

		#endregion

		#region Constructors / Destructors

		/// <summary>
		/// InitNew builds the commands and toolbar; lastAnnoResId stays 0 until AddToolBarCommand
		/// reserves an id, and 0 means no toggle command in AttachToContainer.
		/// </summary>
		public AnnotationToolBar(Annotations parent)
		{
			theParent  = parent;
			InitNew();
			lastAnnoResId = 0;
		}

		#endregion

		#region internal accessors

		/// <summary>
		/// Gets the IToolBar
		/// </summary>
		internal DockableToolBar GetToolBar()
		{
			return theToolBar;
		}

		/// <summary>
		/// Gets the command collection
		/// </summary>
		internal CommandCollection GetCommands()
		{
			return theCommands;
		}
		#endregion

		#region internal void ReleaseResources()
		/// <summary>
		/// Detaches from the chart first, which returns at once when none is attached, then
		/// disposes the command collection.
		/// </summary>
		internal void ReleaseResources()
		{
			DetachFromContainer();

			if (theCommands != null)
				theCommands.Dispose();
		}
		#endregion

		#region private void InitNew()

		/// <summary>
		/// Gets called when the object is created. In this case, we 
		/// create a new this.
		/// </summary>
		private void InitNew()
		{
			// create the command manager and initialize our
			// commands

			theCommands = new CommandCollection();
			InitMainMenu();

			// now create a new docked toolbar

			theToolBar = new DockableToolBar();
			// The toolbar shares theCommands before InitToolBar runs, because its items are given
			// only as command ids.
			theToolBar.InnerToolBar.Commands = theCommands;

			InitToolBar();

			// set the toolbox to invisible and then assign an event
			// handler to respond to toggeling the toolbox's visibility.

			theToolBar.Visible = false;

			theToolBar.VisibleChanged += new EventHandler (ToolBarVisibleChanged);
		}
		#endregion

		#region private void ToolBarVisibleChanged(object sender, EventArgs e)
		/// <summary>
		/// Only a change to visible is acted on: showing the toolbar turns on the parent's UI,
		/// while hiding it leaves EnableUI unchanged.
		/// </summary>
		private void ToolBarVisibleChanged(object sender, EventArgs e)
		{
			if (theToolBar.Visible)
				theParent.EnableUI = true;

		}
		#endregion

		#region private void InitMainMenu()
		/// <summary>
		/// Subscribes ToolCommandEvent to the collection, loads commands from the parent's
		/// "Commands" resource set with FirstCommand as the base id and the other numbers passed as
		/// they stand, and attaches the owner-draw handlers used for color swatches and dash
		/// samples. Interactive is then turned off.
		/// </summary>
		private void InitMainMenu()
		{	
			((ICommandCollection) theCommands).CommandEvent += new CommandEventHandler(ToolCommandEvent);

			ResourceSet resSet = theParent.GetResourceSet ("Commands", null);
			ICommandCollection commands = theCommands;
			commands.Init(resSet, 16, (int)AnnCommandID.FirstCommand, 26112, 26111);
			commands.DrawItem +=new DrawItemCmdEventHandler(DrawCommandItem);
			commands.MeasureItem +=new MeasureItemCmdEventHandler(MeasureCommandItem);

			commands.Interactive = false;
		}
		#endregion

		#region private void InitToolBar()
		private void InitToolBar()
		{	
			// Ids in toolbar order, with -1 entries between the groups: 26 entries forming six
			// runs of ids.
			int[] auiCommands =
			{
				// tools
				(int)AnnCommandID.FirstCommand,
				(int)AnnCommandID.NewRectangle,
				(int)AnnCommandID.NewCircle,
				(int)AnnCommandID.NewArrow,
				(int)AnnCommandID.NewArc,
				(int)AnnCommandID.NewPicture,
				(int)AnnCommandID.NewText,
				(int)AnnCommandID.NewBalloon,	
				(int)AnnCommandID.NewPolygon,
				-1,
				(int)AnnCommandID.FillColor,
				(int)AnnCommandID.BorderColor,
				-1,
				(int)AnnCommandID.Copy,
				(int)AnnCommandID.Paste,
				-1,
				(int)AnnCommandID.BringToFront,
				(int)AnnCommandID.SendToBack,
				-1,
				(int)AnnCommandID.Group,
				(int)AnnCommandID.Ungroup,
				-1,
				(int)AnnCommandID.FlipVertical,
				(int)AnnCommandID.FlipHorizontal,
				(int)AnnCommandID.RotateRight,
				(int)AnnCommandID.RotateLeft
			};

			theToolBar.InnerToolBar.Init(auiCommands);
		}
		#endregion

		#region internal void AddToolBarCommand(CommandCollection commands)
		/// <summary>
		/// Reserves one id in the given collection. Unless command 29474 already lists that id as a
		/// sub-command, it creates a toggle with that id, text from the "Toolbar" UI string, no
		/// image, and a checked state matching the toolbar's visibility. The toggle is inserted
		/// right after sub-command 29478 when that exists, and appended otherwise. OnToolBarCommand
		/// is subscribed in both cases.
		/// </summary>
		internal void AddToolBarCommand(CommandCollection commands)
		{
			ICommandCollection commandManager = commands;
			lastAnnoResId = commandManager.ReserveCommands(1);

			Command viewCommand = commands[29474];

			if (!viewCommand.SubCommands.Contains(lastAnnoResId))
			{
				Command toolBarCommand = new Command(lastAnnoResId);
				commands.Add(toolBarCommand);
				toolBarCommand.Text = theParent.GetUIString ("Toolbar");
				toolBarCommand.Style = (CommandStyles) 1;
				toolBarCommand.ImageIndex = -1;
				toolBarCommand.Checked = theToolBar.Visible;

				int index = viewCommand.SubCommands.IndexOf(29478);

				if (index >= 0)
					viewCommand.SubCommands.Insert(index + 1, lastAnnoResId);
				else
					viewCommand.SubCommands.Add(lastAnnoResId);
			}

			commandManager.CommandEvent += new CommandEventHandler(OnToolBarCommand);
		}
		#endregion

		#region internal void AttachToContainer(IContainerX chart)
		/// <summary>
		/// Runs the collection's delayed init and, when it returns true, sends bar event 2 to the
		/// toolbar. It then records the chart, adds the bar at z-order 11, copies visibility into
		/// the toggle when one was reserved, and refreshes command states.
		/// </summary>
		internal void AttachToContainer(IContainerX chart)
		{
			// If we have not loaded the commands yet, do so now

			if (((ICommandCollection) theCommands).DelayedInit(true) == true)
			{
				((IDockableBar) theToolBar).BarEvent((BarEvent) 2, null);
			}

			theChart = chart;
			theToolBar.ZOrder = 11;
			theChart.AddBar(theToolBar, false);

			// make sure check state is correct
			if (lastAnnoResId != 0)
				chart.Commands[lastAnnoResId].Checked =
					theToolBar.Visible;

			UpdateCommandStates();
		}
		#endregion

		#region internal void DetachFromContainer()
		/// <summary>
		/// Reverses AttachToContainer and AddToolBarCommand: removes the toggle id from command
		/// 29474's sub-commands and from the collection, removes the bar, and unsubscribes
		/// OnToolBarCommand. A second call returns at once because theChart is null.
		/// </summary>
		internal void DetachFromContainer()
		{
			ICommandCollection commandManager;
			bool   bOldDirty;
			Command viewCommand;
			int    index;

			if (theChart == null)
				return;

			commandManager = theChart.Commands;
			bOldDirty = commandManager.IgnoreDirty;
			// Dirty tracking is suppressed while the toggle is removed, and afterwards the earlier
			// setting is restored instead of forcing false.
			commandManager.IgnoreDirty = true;
				
			viewCommand = theChart.Commands[29474];
			index = viewCommand.SubCommands.IndexOf(lastAnnoResId);

			if (index >= 0)
				viewCommand.SubCommands.RemoveAt(index);

			commandManager.Remove(lastAnnoResId);
			theChart.RemoveBar(theToolBar);
			commandManager.IgnoreDirty = bOldDirty;
			theChart = null;
			commandManager.CommandEvent -=
				new CommandEventHandler ( OnToolBarCommand );

			// Reset to 0 so a later AttachToContainer does not touch the removed command.
			lastAnnoResId = 0;
		}
		#endregion

		#region internal void OnToolBarCommand(object sender, CommandsEventArgs e)
		/// <summary>
		/// Only notify code 0 for the reserved toggle id flips visibility; that change in turn
		/// raises ToolBarVisibleChanged.
		/// </summary>
		internal void OnToolBarCommand(object sender, CommandsEventArgs e)
		{
			// toggle visible state
			if (e.nNotify == 0 &&
				e.nID == lastAnnoResId)
			{
				theToolBar.Visible = !theToolBar.Visible;
			}
		}
		#endregion

		#region private bool OnAnnotationCommandEvent(CommandsEventArgs e)

		/// <summary>
		/// Returns true when ToolCommandEvent should go on to its own handling. Non-zero notify
		/// codes return true without raising anything. A positive nID2 is added to nID; for
		/// example, nID = FirstCommand and nID2 = 3 gives FirstCommand + 3. Ids below FirstCommand
		/// go to OnUserCommand and always stop further handling; other ids go to OnInternalCommand
		/// and stop it only when the args come back handled.
		/// </summary>
		bool OnAnnotationCommandEvent (CommandsEventArgs e)
		{
			int commandId;
			AnnotationCommandEventArgs args;

			if (e.nNotify != 0)
				return true;

			commandId = e.nID;

			if (e.nID2 > 0)       // sub-command is selected
				commandId += e.nID2;

			args = new AnnotationCommandEventArgs (commandId);

			if (e.nID < (int) AnnCommandID.FirstCommand)
			{
				theParent.OnUserCommand (args);
				return false; // preventDefault
			}

			theParent.OnInternalCommand(args);

			if (args.IsHandled)
				return false; // preventDefault

			return true;
		}

		#endregion

		#region private void ToolCommandEvent(object sender, CommandsEventArgs e)
		/// <summary>
		/// With a null sender the parent is not consulted and the command runs directly. The switch
		/// keys on nID alone, while nID2 carries the chosen sub-item, such as a tool index, attach
		/// mode or palette index.
		/// </summary>
		private void ToolCommandEvent(object sender, CommandsEventArgs e)
		{
			AnnCommandID commandId;

			if (sender != null && !OnAnnotationCommandEvent (e))
				return;

			theParent.Chart.UndoRedo.BeginOperation();
			commandId = (AnnCommandID) e.nID;

			switch (commandId)
			{
				case AnnCommandID.FirstCommand:
					// nID2 indexes annotationTypes directly, so 0 sets a null type.
					theParent.List.NewObjectType = annotationTypes [e.nID2];
					break;

				case AnnCommandID.Detach:
					theParent.List.Selection.AttachAll ((AttachMode) e.nID2);
					break;

				case AnnCommandID.Lock:
					// A checked Lock maps to flag value 3 and an unchecked one to 2, written to
					// the Enable attribute of every selected object; UpdateCommandStates then
					// reads them back.
					AnnotationFlags flags = theCommands[(int)AnnCommandID.Lock].Checked ?
						(AnnotationFlags) 3 : (AnnotationFlags) 2;
					theParent.List.Selection.SetAttributeOnAll (StdAttr.Enable, 0, flags);
					UpdateCommandStates ();
					break;

				case AnnCommandID.FillColor:
				case AnnCommandID.BorderColor:
					// e.nID2 is the picked entry of the chart palette.
					theParent.List.ApplyColor (commandId == AnnCommandID.FillColor, theChart.GetPaletteColors () [e.nID2]);
					UpdateCommandStates ();
					break;

				case AnnCommandID.BringToFront:
					theParent.List.BringToFront ();
					break;

				case AnnCommandID.SendToBack:
					theParent.List.SendToBack ();
					break;

				case AnnCommandID.FlipVertical:
					// SetUpdating brackets the change so it is applied to the whole selection as
					// one update.
					theParent.List.SetUpdating (true);
					theParent.List.Selection.UpdateAllWithValue (false, -1);
					theParent.List.SetUpdating (false);
					break;

				case AnnCommandID.FlipHorizontal:
					theParent.List.SetUpdating (true);
					theParent.List.Selection.UpdateAllWithValue (true, -1);
					theParent.List.SetUpdating (false);
					break;

				case AnnCommandID.RotateRight:
					theParent.List.SetUpdating (true);
					theParent.List.Selection.SetLocationAll (true, Point.Empty);
					theParent.List.SetUpdating (false);
					break;

				case AnnCommandID.RotateLeft:
					theParent.List.SetUpdating (true);
					theParent.List.Selection.SetLocationAll (false, Point.Empty);
					theParent.List.SetUpdating (false);
					break;

				case AnnCommandID.Cut:
					theParent.List.CopySelection ();
					theParent.List.DeleteSelection ();
					theParent.OnSelectionDeleted (EventArgs.Empty);
					UpdateCommandStates ();
					break;
						
				case AnnCommandID.Copy:
					theParent.List.CopySelection ();
					UpdateCommandStates ();
					// Called for its side effect of enabling Paste now that the clipboard may hold
					// data.
					ClipboardPasteAvailable ();
					break;

				case AnnCommandID.Paste:
					// Pasting happens only when the clipboard holds a StreamRewinder object;
					// otherwise the only effect is disabling Paste.
					if (ClipboardPasteAvailable ())
					{
						theParent.List.Paste ();
						theParent.OnSelectionChanged(EventArgs.Empty);
						UpdateCommandStates ();
					}
					break;

				case AnnCommandID.Delete:
					theParent.List.DeleteSelection ();
					theParent.OnSelectionDeleted (EventArgs.Empty);
					UpdateCommandStates ();
					break;
						
				case AnnCommandID.Group:
					theParent.List.GroupSelection ();
					theParent.OnSelectionChanged(EventArgs.Empty);
					UpdateCommandStates ();
					break;

				case AnnCommandID.Ungroup:
					theParent.List.UngroupSelection ();
					theParent.OnSelectionChanged(EventArgs.Empty);
					UpdateCommandStates ();
					break;

				case AnnCommandID.LoadPicture:
					try
					{
						// The first selected object is cast to AnnotationPicture. Any exception
						// here, such as from an empty selection or a non-picture object, is
						// swallowed by the empty catch below. After loading, Mode 0 sizes the
						// picture to fit, and any other mode only refreshes it.
						AnnotationPicture aoPicture = (AnnotationPicture) ((Collection<AnnotationObject>) theParent.List.Selection)[0];
						OpenFileDialog dlg = new OpenFileDialog ();
						dlg.Filter = theParent.GetUIString ("PictureFilter");
						if (dlg.ShowDialog (((Control)theChart).FindForm ()) ==
							DialogResult.OK)
						{
							aoPicture.Refresh ();
							Stream aoStream = dlg.OpenFile ();
							aoPicture.LoadPicture (aoStream);
							if (aoPicture.Mode == 0)
								aoPicture.SizeToFit ();
							else
								aoPicture.Refresh ();
						}
					} catch {}
					break;
			}

			// Closes the undo operation opened above under the name "AnnotationToolBar".
			theParent.Chart.UndoRedo.EndOperation("AnnotationToolBar");
		}
		#endregion

		#region internal void MeasureCommandItem(object sender, MeasureItemCmdEventArgs e)
		/// <summary>
		/// Only the BorderStyle item gets a custom width of 90; other items keep the width already
		/// in the args.
		/// </summary>
		internal void MeasureCommandItem(object sender, MeasureItemCmdEventArgs e)
		{
			AnnCommandID resourceId = (AnnCommandID)e.Index;
			switch (resourceId)
			{
				case AnnCommandID.BorderStyle: // Border Style
					e.ItemWidth = 90;
					break;
			}
		}
		#endregion

		#region internal void DrawCommandItem(object sender, DrawItemCmdEventArgs e)
		/// <summary>
		/// Owner-draws three items: the two color commands show the list's default colors, and
		/// BorderStyle draws dash samples.
		/// </summary>
		internal void DrawCommandItem(object sender, DrawItemCmdEventArgs e)
		{
			AnnCommandID resourceId = (AnnCommandID) e.Index;

			switch (resourceId)
			{
				case AnnCommandID.FillColor:
					DrawColorSwatch (e, theParent.List.DefaultColor);
					break;

				case AnnCommandID.BorderColor:
					DrawColorSwatch (e, theParent.List.DefaultBorderColor);
					break;

				case AnnCommandID.BorderStyle:
					DrawDashStyleItem (e, resourceId);
					break;
			}
		}
		#endregion

		#region internal void DrawColorSwatch (DrawItemCmdEventArgs e, Color clr)
		/// <summary>
		/// Draws a swatch whose width is set to the item's height. When state bit 4096 is clear,
		/// the square shrinks by 3 on each side; for example, a 16-high item gives a 10x10 square
		/// at (x+3, y+3). When the bit is set, it becomes a bar 5 pixels tall along the bottom, 2
		/// in from the left and 4 narrower.
		/// </summary>
		internal void DrawColorSwatch (DrawItemCmdEventArgs e, Color clr)
		{
			Rectangle tmpr = e.Bounds;
			tmpr.Width = tmpr.Height; // force to be square

			if (((int) e.State & 4096) == 0)
			{
				tmpr.Inflate (-3, -3);
			}
			else
			{
				tmpr.X += 2;
				tmpr.Y = tmpr.Bottom - 5;
				tmpr.Width -= 4;
				tmpr.Height = 5;
			}
		
			Brush br = new SolidBrush (clr);
			e.Graphics.FillRectangle (br, tmpr);
			e.Graphics.DrawRectangle (SystemPens.ControlDark, tmpr);
			br.Dispose ();
		}
		
		#endregion

		#region internal void DrawDashStyleItem (DrawItemCmdEventArgs e, AnnCommandID resourceId)
		/// <summary>
		/// A negative SubIndex draws nothing. Otherwise SubIndex is cast straight to DashStyle, so
		/// sub-item n draws style n as a 2-pixel black line across the vertical middle, inset 2 at
		/// each end; for example, Y 10 and Bottom 30 put the line at y 20.
		/// </summary>
		internal void DrawDashStyleItem (DrawItemCmdEventArgs e, AnnCommandID resourceId)
		{
			Rectangle rect;

			if (e.SubIndex < 0)
				return;

			rect = e.Bounds;
			if (((int) e.State & 4096) != 0)
			{
				rect.Width = rect.Height; // force to be square
			}

			Pen pen = new Pen (Color.Black, 2);

			pen.DashStyle = (DashStyle)e.SubIndex;

			int cyObj = (( rect.Y +  rect.Bottom) / 2);
			e.Graphics.DrawLine (pen, rect.X + 2, cyObj, rect.Right - 2, cyObj);
			pen.Dispose ();
		}
		#endregion

		#region private bool ClipboardPasteAvailable()
		/// <summary>
		/// Reports whether the clipboard holds a StreamRewinder object and sets Paste's enabled
		/// state to match. The result is false when the parent's UI is off or the clipboard call
		/// throws.
		/// </summary>
		private bool ClipboardPasteAvailable()
		{
			bool fRet = false;

			try
			{
				if (theParent.EnableUI)
				{
					IDataObject dao = Clipboard.GetDataObject();
					fRet = dao.GetDataPresent (typeof (StreamRewinder));
				}
			} catch {};

			theCommands[(int)AnnCommandID.Paste].Enabled = fRet;
			return fRet;
		}
		#endregion

		#region internal void UpdateCommandStates()
		/// <summary>
		/// Rebuilds command states from the selection. It invalidates the parent's toolbar area,
		/// then ANDs the Enable attributes of all selected objects, starting from 3. Any selected
		/// object lacking Editable turns hasSelection off, so selection-dependent commands are
		/// disabled.
		/// </summary>
		internal void UpdateCommandStates()
		{
			AnnotationFlags attributes;
			bool hasSelection, multipleSelection;
			Color originalColor, originalBorderColor;

			if (theParent.Chart != null)
			{
				((Control)theParent.Chart).Invalidate(((IDockableBar)theParent.ToolBar).ClientRectangle);
			}

			// A null new-object type finds entry 0, which checks FirstCommand itself.
			int toolIndex = Array.IndexOf (annotationTypes, theParent.List.NewObjectType);
			if (toolIndex >= 0)
				theCommands[(int)AnnCommandID.FirstCommand + toolIndex].Checked = true;

			attributes = (AnnotationFlags) 3;
			hasSelection = theParent.List.HasSelection ();

			if (hasSelection)
			{
				foreach (AnnotationObject aoWalker in (Collection<AnnotationObject>) theParent.List.Selection)
				{
					AnnotationFlags objectAttributes = (AnnotationFlags) aoWalker.GetAttribute (StdAttr.Enable, 0);
					attributes &= objectAttributes;

					if ((objectAttributes & AnnotationFlags.Editable) == 0)
						hasSelection = false;
				}
			}

			// Both loops set whole id ranges at once, so every id in them follows hasSelection
			// unless it is set again below.
			for (int id = (int)AnnCommandID.BringToFront; id <= (int)AnnCommandID.AttachElastic; id++)
				theCommands[id].Enabled = hasSelection;

			for (int id = (int)AnnCommandID.Delete; id <= 25887; id++)
				theCommands[id].Enabled = hasSelection;

			theCommands[(int)AnnCommandID.Delete].Enabled = hasSelection;
			theCommands[(int)AnnCommandID.Cut].Enabled = hasSelection;
			theCommands[(int)AnnCommandID.Copy].Enabled = hasSelection;

			// Colors are enabled only when every selected object has Editable; with no selection,
			// the mask keeps its start value of 3.
			bool colorsEnabled = (attributes & AnnotationFlags.Editable) != 0;

			theCommands[(int)AnnCommandID.FillColor].Enabled = colorsEnabled;
			theCommands[(int)AnnCommandID.BorderColor].Enabled = colorsEnabled;

			multipleSelection = theParent.List.IsMultipleSelection ();

			// For a single selection or none, each palette picker selects the index of the first
			// object's colors or of the list defaults; a color missing from the palette leaves the
			// picker as it was.
			if (!hasSelection || !multipleSelection)
			{
				if (hasSelection)
				{
					AnnotationObject aoFirst = ((Collection<AnnotationObject>) theParent.List.Selection)[0];
					originalColor		= aoFirst.Color;
					originalBorderColor	= aoFirst.Border.Color;
				} else
				{
					originalColor		= theParent.List.DefaultColor;
					originalBorderColor	= theParent.List.DefaultBorderColor;
				}

				if (theChart != null)
				{
					Color[] theColorArray = theChart.GetPaletteColors ();

					int colorIndex = Array.IndexOf (theColorArray, originalColor);
					if (colorIndex >= 0)
						theCommands[(int)AnnCommandID.FillColor].SubCommands.SelectedIndex = colorIndex;

					colorIndex = Array.IndexOf (theColorArray, originalBorderColor);
					if (colorIndex >= 0)
						theCommands[(int)AnnCommandID.BorderColor].SubCommands.SelectedIndex = colorIndex;
				}
			}

			// Group, Lock and attach states are refreshed only with an editable selection; without
			// one, the method returns before the final change notification.
			if (!hasSelection)
				return;

			bool groupSelected = theParent.List.IsGroupSelected ();

			theCommands[(int)AnnCommandID.Group].Enabled = multipleSelection;
			theCommands[(int)AnnCommandID.Ungroup].Enabled = groupSelected;
			theCommands[(int)AnnCommandID.Group].Checked = groupSelected;
			// Lock shows checked when at least one selected object lacks Movable, since the AND
			// then clears that bit.
			theCommands[(int)AnnCommandID.Lock].Checked = (attributes & AnnotationFlags.Movable) == 0;

			if (!multipleSelection)
			{
				AnnotationObject aoFirst = ((Collection<AnnotationObject>) theParent.List.Selection)[0];
				// Checks Detach or the id after it, depending on whether the single selected
				// object is attached.
				int attachOffset = aoFirst.IsAttached ? 1 : 0;

				theCommands[(int)AnnCommandID.Detach + attachOffset].Checked = true;
				// These two fixed ids are enabled only for a text object and a picture object
				// respectively.
				theCommands[25886].Enabled = (aoFirst is AnnotationText);
				theCommands[25887].Enabled = (aoFirst is AnnotationPicture);
			}

			((ICommandCollection) theCommands).OnCommandChange (null, -1, -1, -1, -1, false);
		}
		#endregion

		#region internal void ShowContextMenu (Point pt, ContextMenuSource source)
		/// <summary>
		/// Refreshes states first so the menu shown at pt matches the current selection; command
		/// menu 28 is opened over the chart window.
		/// </summary>
		internal void ShowContextMenu (Point pt, ContextMenuSource source)
		{
			UpdateCommandStates ();

			((ICommandCollection) theCommands).ShowCommandMenu (null, 28,
				theChart.Window, pt, null, 0, null, null, null, null);
		}
		#endregion

	}
}
