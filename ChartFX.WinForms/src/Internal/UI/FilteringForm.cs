/*
 * Edits the filter conditions of one data field from a drop-down. LoadState takes the field and
 * filter from the container's menu item and rebuilds a list of condition editors that ends with a
 * "new condition" label. Clicking the label adds an editor whose condition is held in
 * m_lastCondition until m_timer_Tick adds it to the filter. Changes are debounced: each change
 * restarts a one-second timer unless the editor is Immediate, and each tick forces the filter to
 * change and repaints the chart. Closing the form flushes a pending tick, and InitializeForm must
 * run first because it creates the panel, list and timer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;



namespace ChartFX.WinForms.Internal.UI
{
   /// <summary>
   /// Defines filtering form.
   /// </summary>
   internal partial class FilteringForm : DropDownMenuForm
   {
      /// <summary>
      /// Timer interval in milliseconds, used as the quiet period after the last condition change
      /// before the filter is applied.
      /// </summary>
      private const int m_timerValue = 1000;
      private Control m_newCondition;
      private DataField m_field;
      private FieldFiltering m_filter;
      private FilteringMenuItem m_menu;
      /// <summary>
      /// Condition of the editor added through the label; it stays out of m_filter.Conditions until
      /// a tick adds it, and at most one can be pending because NewCondition_Click returns early
      /// while this is set.
      /// </summary>
      private TreeFieldFilteringConditionContainer m_lastCondition;
      private List<ConditionEditorContainer> m_containers;
      private System.Windows.Forms.Timer m_timer;
      private EditableList m_editableList;
      private System.ComponentModel.IContainer m_components;
      private Panel m_panelList;

      // Get condition list
      private void SetConditions()
      {
         m_containers = new List<ConditionEditorContainer>();
         foreach ( TreeFieldFilteringConditionContainer conditionContainer in m_filter.Conditions )
         {
            ConditionEditorContainer editor = ( m_field as IDataFieldEx ).GetFilterEditor( conditionContainer );
            editor.ConditionChanged += new ConditionChangedEventHandler( ConditionEditor_ConditionChanged );
            m_editableList.Items.Add( new EditableList.ListItem( editor ) );
            m_containers.Add( editor );
         }
         // The label always goes last and has no remove icon; NewCondition_Click inserts new
         // editors just before it.
         m_editableList.Items.Add( new EditableList.ListItem( NewCondition ) { ShowRemoveIcon = false } );
      }

      ///<inheritdoc/>
      public override void LoadState( object state )
      {
         base.LoadState( state );
         FilteringMenuItem menu = (FilteringMenuItem)ItemContainer.MenuItem;
         // Reopening for the same menu item keeps the current editors and any pending condition;
         // only a different item clears the list and rebuilds it.
         if ( menu == m_menu )
            return;
         m_menu = menu;
         m_field = m_menu.BoundField;
         m_filter = m_menu.FieldFilter;

         ClearConditions();
         SetConditions();
      }

      private Control NewCondition
      {
         get
         {
            // The label is created once and reused; ClearConditions removes it from the list and
            // SetConditions adds it back.
            if ( m_newCondition == null )
            {
               m_newCondition = new System.Windows.Forms.Label()
               {
                  Text = ( Ambient as IStringAmbient ).GetStringFromTable( "NewCondition" ),
                  Width = 379,
                  Height = 23,
                  TextAlign = ContentAlignment.MiddleLeft,
                  ForeColor = SystemColors.ControlDarkDark
               };
               m_newCondition.Click += new EventHandler( NewCondition_Click );
            }
            return m_newCondition;
         }
      }

      // Remove condition
      private void ClearConditions()
      {
         m_lastCondition = null;
         m_editableList.Items.Clear();
         // The conditions panel is shown only while filtering is on for the field.
         m_panelList.Visible = m_filter.FilterOn;
      }
      private void NewCondition_Click( object sender, EventArgs e )
      {
         if ( m_lastCondition != null )
            return;
         ConditionEditorContainer control = ( m_field as IDataFieldEx ).GetFilterEditor();
         control.ConditionChanged +=new ConditionChangedEventHandler( ConditionEditor_ConditionChanged );
         m_lastCondition = control.Condition;
         m_editableList.Items.Insert( m_editableList.Items.Count - 1, new EditableList.ListItem( control ) );
         // Calling the change handler and then the tick directly adds the new condition to the
         // filter at once and stops any timer the handler started, before the menu rebuilds its
         // sub-items.
         ConditionEditor_ConditionChanged( control, new ConditionChangedEventArgs() );
         m_timer_Tick( this, EventArgs.Empty );
         m_menu.RebuildSubItems();
      }

      // Initialize UI
      private void InitializeList()
      {
         m_panelList.AutoSize = true;
         m_panelList.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         m_timer = new System.Windows.Forms.Timer()
         {
            Interval = m_timerValue
         };
         m_timer.Tick += new EventHandler( m_timer_Tick );
         m_editableList = new EditableList();
         m_editableList.Width = 185;
         m_editableList.RemoveItem += new EditableListEventHandler( m_editableList_RemoveItem );
        
         m_panelList.Controls.Add( m_editableList );
      }

      // Events
      private void m_editableList_RemoveItem( EditableListEventArgs args )
      {
         ConditionEditorContainer container = args.Item as ConditionEditorContainer;
         m_filter.Conditions.Remove( container.Condition );
         // Clearing the pending reference stops a later tick from adding back the condition that
         // was just removed.
         if ( m_lastCondition == container.Condition )
            m_lastCondition = null;
         m_menu.RebuildSubItems();
         Chart.Repaint( RepaintFlags.Invalidate | RepaintFlags.DataBind | RepaintFlags.ApplyToAll );

      }

      private void ConditionEditor_ConditionChanged( object sender, ConditionChangedEventArgs e )
      {
         ConditionEditorContainer control = sender as ConditionEditorContainer;
         if ( control.Immediate )
         {
            m_timer_Tick( this, EventArgs.Empty );
            return;
         }
         // Stopping and then starting restarts the countdown; for example, changes at 0, 400 and
         // 900 ms give a single tick at about 1900 ms.
         if ( m_timer.Enabled )
            m_timer.Stop();
         m_timer.Start();
      }

      private void m_timer_Tick( object sender, EventArgs e )
      {
         m_timer.Stop();
         // ForceChange and the repaint run on every tick, whether or not a condition was pending.
         if ( m_lastCondition != null )
            m_filter.Conditions.Add( m_lastCondition );
         m_lastCondition = null;
         m_filter.ForceChange();
         m_menu.ParentChart.Repaint( RepaintFlags.Invalidate | RepaintFlags.DataBind | RepaintFlags.ApplyToAll );

      }

      ///<inheritdoc/>
      public override System.Drawing.Size DefaultSize
      {
         get
         {
            return new System.Drawing.Size( 412, 196 );
         }
      }

      ///<inheritdoc/>
      public override void InitializeForm()
      {
         SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true );

         InitializeComponent();

         InitializeList();
      }

      ///<inheritdoc/>
      public override void OnClosed( EventArgs e )
      {
         // A running timer means changes have not been applied yet; calling the tick here applies
         // them before the form closes.
         if ( m_timer.Enabled )
            m_timer_Tick( this, e );
         base.OnClosed( e );
      }

      /// <summary>
      /// Releases the unmanaged resources used by Window and optionally releases the managed resources.
      /// </summary>
      /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
      protected override void Dispose( bool disposing )
      {
         if ( disposing )
         {
            if ( m_components != null )
               m_components.Dispose();
         }
         base.Dispose( disposing );
      }

      #region Designer

      private void InitializeComponent()
      {
         this.m_panelList = new System.Windows.Forms.Panel();
         this.SuspendLayout();
         // 
         // m_panelList
         // 
         this.m_panelList.Location = new System.Drawing.Point( 3, 1 );
         this.m_panelList.Margin = new System.Windows.Forms.Padding( 0 );
         this.m_panelList.Name = "m_conditionsPanel";
         this.m_panelList.Size = new System.Drawing.Size( 410, 185 );
         this.m_panelList.TabIndex = 3;
         // 
         // FilteringForm
         // 
         this.AutoSize = true;
         this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.Controls.Add( this.m_panelList );
         this.Name = "FilteringForm";
         this.Size = new System.Drawing.Size( 412, 196 );
         this.Controls.SetChildIndex( this.m_panelList, 0 );
         this.ResumeLayout( false );

      }
      #endregion Designer
   }

   /// <summary>
   /// Defines filtering container for drop down menu.
   /// </summary>
   internal class FilteringContainer : MenuContainer<FilteringForm>
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="FilteringContainer"/> class.
      /// </summary>
      public FilteringContainer()
      {
         ApplyStandardControlStyles = false;
      }
   }

   /// <summary>
   /// The event arguments for <see cref="EditableList.RemoveItem"/> event.
   /// </summary>
   public sealed class EditableListEventArgs
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="EditableListEventArgs"/> class.
      /// </summary>
      /// <param name="item">The item of <c>EditableList</c>.</param>
      public EditableListEventArgs( Control item )
      {
         // The filtering form casts Item to ConditionEditorContainer and reads its Condition to
         // remove it from the filter.
         Item = item;
      }

      /// <summary>
      /// Gets the item of <c>EditableList</c>.
      /// </summary>
      public Control Item { get; private set; }
   }
}
