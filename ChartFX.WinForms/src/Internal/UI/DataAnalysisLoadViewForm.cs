/*
 * Lets the user pick a binary view file, imports the DataAnalysis views it holds, and turns each
 * view on or off on the chart by checking it in a list. Three docked panels share one area, and
 * only their visibility changes: a start panel with one load button, a panel listing the loaded
 * views, and an error panel with a retry button. All three load buttons call LoadFile, and its
 * result together with the imported view count decides which panel shows. Checking or unchecking
 * an item applies or removes that view and repopulates the container's context menu.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal.UI
{
   /// <summary>
   /// Defines form for load DataAnalysis from file.
   /// </summary>
   internal class DataAnalysisLoadViewForm : DropDownMenuForm
   {
      /// <summary>
      /// Loads strings from ambient's string table.
      /// </summary>
      /// <param name="ambient">Ambient</param>
      protected override void LoadStrings( IAmbient ambient )
      {
         m_labelDataAnalysisViews.Text = ( ambient as IStringAmbient ).GetStringFromTable( "AvailableViews" ) + ":";
         m_buttonLoad.Text = ( ambient as IStringAmbient ).GetStringFromTable( "Load" );

         m_buttonCheckAll.Text = ( ambient as IStringAmbient ).GetStringFromTable( "CheckAll" );
         m_buttonUncheckAll.Text = ( ambient as IStringAmbient ).GetStringFromTable( "UncheckAll" );

         // The load-from-file buttons on the start panel and on the error panel show the same
         // table string.
         m_buttonLoadFromFile.Text = ( ambient as IStringAmbient ).GetStringFromTable( "LoadFromFile" );
         m_buttonLoadFromFileFail.Text = ( ambient as IStringAmbient ).GetStringFromTable( "LoadFromFile" );

         m_labelError.Title = ( ambient as IStringAmbient ).GetStringFromTable( "Error" );
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="DataAnalysisLoadViewForm"/> class.
      /// </summary>
      public DataAnalysisLoadViewForm()
      {
      }

      private bool LoadFile()
      {
         // HasDependantWindows is raised while the file dialog is up and lowered again on every
         // return path, including the failure path.
         HasDependantWindows = true;
         if ( m_openFileDialog.ShowDialog( this ) == DialogResult.OK )
         {
            try
            {
               using ( FileStream stream = File.OpenRead( m_openFileDialog.FileName ) )
               {
                  // m_views is replaced before Import runs, and the list is rebound to it only
                  // after Import returns without throwing.
                  m_views = new DataAnalysisViewCollection();
                  m_views.Import( FileFormat.Binary, stream );
                  m_listBoxViews.DataSource = m_views;
               }
            }
            catch
            {
               HasDependantWindows = false;
               return false;
            }
         }
         // A cancelled dialog still returns true; with no earlier load, m_views becomes an empty
         // collection so that callers can read Count.
         if ( m_views == null )
            m_views = new DataAnalysisViewCollection();
         HasDependantWindows = false;
         return true;
      }

      private void listBoxViews_ItemCheck(object sender, ItemCheckEventArgs e)
      {
         // e.Index can index m_views directly because the list's DataSource is that same
         // collection; a change to Indeterminate neither applies nor removes the view.
         DataAnalysisView view = m_views[e.Index];
         if ( CheckState.Checked == e.NewValue )
            ChartViewHelper.ApplyView( Chart, view );
         else
            if ( CheckState.Unchecked == e.NewValue )
               ChartViewHelper.RemoveView( Chart, view );

         DataAnalysisViewMenuItem.PopulateMenu( ItemContainer.ContextMenu, false );
      }

      private void m_buttonCheckAll_Click( object sender, EventArgs e )
      {
         int itemCount = m_listBoxViews.Items.Count;
         for ( int i = 0; i < itemCount; i++ )
            m_listBoxViews.CheckItem( i, true );
      }

      private void m_buttonUncheckAll_Click( object sender, EventArgs e )
      {
         int itemCount = m_listBoxViews.Items.Count;
         for ( int i = 0; i < itemCount; i++ )
            m_listBoxViews.CheckItem( i, false );
      }

      private void m_buttonLoad_Click( object sender, EventArgs e)
      {
         // The error panel is frontmost in z-order, so showing it covers the list without hiding
         // the loaded panel.
         if ( !LoadFile() )
            m_panelLoadViewsFail.Visible = true;
      }

      private void m_buttonLoadFromFile_Click( object sender, EventArgs e)
      {
         if ( LoadFile() )
         {
            // For example, a file with 3 views shows the list and hides the start panel, while a
            // cancel with nothing loaded gives Count 0 and keeps the start panel; the start panel
            // must be hidden because it sits in front of the list panel.
            m_panelLoadedViews.Visible = m_views.Count > 0;
            m_panelLoadViews.Visible = !m_panelLoadedViews.Visible;
         }
         else
         {
            m_panelLoadViewsFail.Visible = true;
            m_panelLoadViews.Visible = false;
         }
      }

      private void m_buttonLoadFromFileFail_Click( object sender, EventArgs e )
      {
         if ( !LoadFile() )
            return;
         // A cancel or a file with no views leaves the error panel in place.
         if ( m_views.Count <= 0 )
            return;
         m_panelLoadedViews.Visible = true;
         m_panelLoadViewsFail.Visible = false;
      }

      #region Designer

      private System.ComponentModel.IContainer components;
      private SysaVo.WinForms.Data.Internal.EditableCheckedListBox m_listBoxViews;
      private Label m_labelDataAnalysisViews;
      private Button m_buttonLoad;
      private Button m_buttonCheckAll;
      private Button m_buttonUncheckAll;
      private OpenFileDialog m_openFileDialog;
      private Panel m_panelLoadedViews;
      private Panel m_panelLoadViews;
      private Button m_buttonLoadFromFile;
      private Panel m_panelLoadViewsFail;
      private Button m_buttonLoadFromFileFail;
      private InfoLabel m_labelError;
      /// <summary>
      /// Collection bound to m_listBoxViews; ItemCheck indexes it by list position.
      /// </summary>
      DataAnalysisViewCollection m_views;

      private void InitializeComponent()
      {
         this.m_listBoxViews = new SysaVo.WinForms.Data.Internal.EditableCheckedListBox();
         this.m_labelDataAnalysisViews = new System.Windows.Forms.Label();
         this.m_buttonLoad = new System.Windows.Forms.Button();
         this.m_buttonCheckAll = new System.Windows.Forms.Button();
         this.m_buttonUncheckAll = new System.Windows.Forms.Button();
         this.m_openFileDialog = new System.Windows.Forms.OpenFileDialog();
         this.m_panelLoadedViews = new System.Windows.Forms.Panel();
         this.m_panelLoadViews = new System.Windows.Forms.Panel();
         this.m_buttonLoadFromFile = new System.Windows.Forms.Button();
         this.m_panelLoadViewsFail = new System.Windows.Forms.Panel();
         this.m_labelError = new InfoLabel();
         this.m_buttonLoadFromFileFail = new System.Windows.Forms.Button();
         this.m_panelLoadedViews.SuspendLayout();
         this.m_panelLoadViews.SuspendLayout();
         this.m_panelLoadViewsFail.SuspendLayout();
         this.SuspendLayout();
         // 
         // m_listBoxViews
         // 
         this.m_listBoxViews.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
         this.m_listBoxViews.FormattingEnabled = true;
         this.m_listBoxViews.HorizontalScrollbar = true;
         this.m_listBoxViews.ItemHeight = 19;
         this.m_listBoxViews.Location = new System.Drawing.Point(11, 30);
         this.m_listBoxViews.Name = "m_listBoxViews";
         this.m_listBoxViews.ShowCheckBox = true;
         this.m_listBoxViews.Size = new System.Drawing.Size(259, 109);
         this.m_listBoxViews.TabIndex = 10;
         // 
         // m_labelDataAnalysisViews
         // 
         this.m_labelDataAnalysisViews.AutoSize = true;
         this.m_labelDataAnalysisViews.Location = new System.Drawing.Point(7, 7);
         this.m_labelDataAnalysisViews.Name = "m_labelDataAnalysisViews";
         this.m_labelDataAnalysisViews.Size = new System.Drawing.Size(122, 20);
         this.m_labelDataAnalysisViews.TabIndex = 9;
         // 
         // m_buttonLoad
         // 
         this.m_buttonLoad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.m_buttonLoad.AutoSize = true;
         this.m_buttonLoad.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.m_buttonLoad.Location = new System.Drawing.Point(215, 146);
         this.m_buttonLoad.Name = "m_buttonLoad";
         this.m_buttonLoad.Size = new System.Drawing.Size(55, 30);
         this.m_buttonLoad.TabIndex = 11;
         this.m_buttonLoad.UseVisualStyleBackColor = true;
         this.m_buttonLoad.Click += new System.EventHandler(this.m_buttonLoad_Click);
         // 
         // m_buttonCheckAll
         // 
         this.m_buttonCheckAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.m_buttonCheckAll.AutoSize = true;
         this.m_buttonCheckAll.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.m_buttonCheckAll.Location = new System.Drawing.Point(10, 146);
         this.m_buttonCheckAll.Name = "m_buttonCheckAll";
         this.m_buttonCheckAll.Size = new System.Drawing.Size(85, 30);
         this.m_buttonCheckAll.TabIndex = 12;
         this.m_buttonCheckAll.UseVisualStyleBackColor = true;
         this.m_buttonCheckAll.Click += new System.EventHandler(this.m_buttonCheckAll_Click);
         // 
         // m_buttonUncheckAll
         // 
         this.m_buttonUncheckAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.m_buttonUncheckAll.AutoSize = true;
         this.m_buttonUncheckAll.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.m_buttonUncheckAll.Location = new System.Drawing.Point(101, 146);
         this.m_buttonUncheckAll.Name = "m_buttonUncheckAll";
         this.m_buttonUncheckAll.Size = new System.Drawing.Size(101, 30);
         this.m_buttonUncheckAll.TabIndex = 13;
         this.m_buttonUncheckAll.UseVisualStyleBackColor = true;
         this.m_buttonUncheckAll.Click += new System.EventHandler(this.m_buttonUncheckAll_Click);
         // 
         // m_openFileDialog
         // 
         this.m_openFileDialog.Filter = "View files|*.vw";
         // 
         // m_panelLoadedViews
         // 
         this.m_panelLoadedViews.Controls.Add(this.m_buttonUncheckAll);
         this.m_panelLoadedViews.Controls.Add(this.m_buttonCheckAll);
         this.m_panelLoadedViews.Controls.Add(this.m_buttonLoad);
         this.m_panelLoadedViews.Controls.Add(this.m_listBoxViews);
         this.m_panelLoadedViews.Controls.Add(this.m_labelDataAnalysisViews);
         this.m_panelLoadedViews.Dock = System.Windows.Forms.DockStyle.Fill;
         this.m_panelLoadedViews.Location = new System.Drawing.Point(0, 0);
         this.m_panelLoadedViews.Name = "m_panelLoadedViews";
         this.m_panelLoadedViews.Size = new System.Drawing.Size(283, 181);
         this.m_panelLoadedViews.TabIndex = 14;
         this.m_panelLoadedViews.Visible = false;
         // 
         // m_panelLoadViews
         // 
         this.m_panelLoadViews.Controls.Add(this.m_buttonLoadFromFile);
         this.m_panelLoadViews.Dock = System.Windows.Forms.DockStyle.Fill;
         this.m_panelLoadViews.Location = new System.Drawing.Point(0, 0);
         this.m_panelLoadViews.Name = "m_panelLoadViews";
         this.m_panelLoadViews.Size = new System.Drawing.Size(283, 181);
         this.m_panelLoadViews.TabIndex = 15;
         // 
         // m_buttonLoadFromFile
         // 
         this.m_buttonLoadFromFile.AutoSize = true;
         this.m_buttonLoadFromFile.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.m_buttonLoadFromFile.Location = new System.Drawing.Point(93, 72);
         this.m_buttonLoadFromFile.Name = "m_buttonLoadFromFile";
         this.m_buttonLoadFromFile.Size = new System.Drawing.Size(115, 30);
         this.m_buttonLoadFromFile.TabIndex = 0;
         this.m_buttonLoadFromFile.UseVisualStyleBackColor = true;
         this.m_buttonLoadFromFile.Click += new System.EventHandler(this.m_buttonLoadFromFile_Click);
         // 
         // m_panelLoadViewsFail
         // 
         this.m_panelLoadViewsFail.Controls.Add(this.m_labelError);
         this.m_panelLoadViewsFail.Controls.Add(this.m_buttonLoadFromFileFail);
         this.m_panelLoadViewsFail.Dock = System.Windows.Forms.DockStyle.Fill;
         this.m_panelLoadViewsFail.Location = new System.Drawing.Point(0, 0);
         this.m_panelLoadViewsFail.Name = "m_panelLoadViewsFail";
         this.m_panelLoadViewsFail.Size = new System.Drawing.Size(283, 181);
         this.m_panelLoadViewsFail.TabIndex = 16;
         this.m_panelLoadViewsFail.Visible = false;
         // 
         // m_labelError
         // 
         this.m_labelError.AutoSize = true;
         this.m_labelError.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(219)))), ((int)(((byte)(219)))));
         this.m_labelError.Location = new System.Drawing.Point(7, 23);
         this.m_labelError.Name = "m_labelError";
         this.m_labelError.Size = new System.Drawing.Size(262, 46);
         this.m_labelError.IconKind = ListPart.Header;
         this.m_labelError.TabIndex = 1;
         // 
         // m_buttonLoadFromFileFail
         // 
         this.m_buttonLoadFromFileFail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.m_buttonLoadFromFileFail.AutoSize = true;
         this.m_buttonLoadFromFileFail.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.m_buttonLoadFromFileFail.Location = new System.Drawing.Point(165, 148);
         this.m_buttonLoadFromFileFail.Name = "m_buttonLoadFromFileFail";
         this.m_buttonLoadFromFileFail.Size = new System.Drawing.Size(115, 30);
         this.m_buttonLoadFromFileFail.TabIndex = 0;
         this.m_buttonLoadFromFileFail.UseVisualStyleBackColor = true;
         this.m_buttonLoadFromFileFail.Click += new System.EventHandler(this.m_buttonLoadFromFileFail_Click);
         // 
         // DataAnalysisLoadViewForm
         // 
         this.Controls.Add(this.m_panelLoadViewsFail);
         this.Controls.Add(this.m_panelLoadViews);
         this.Controls.Add(this.m_panelLoadedViews);
         this.Name = "DataAnalysisLoadViewForm";
         this.Size = new System.Drawing.Size(283, 181);
         this.Controls.SetChildIndex(this.m_panelLoadedViews, 0);
         this.Controls.SetChildIndex(this.m_panelLoadViews, 0);
         this.Controls.SetChildIndex(this.m_panelLoadViewsFail, 0);
         this.m_panelLoadedViews.ResumeLayout(false);
         this.m_panelLoadedViews.PerformLayout();
         this.m_panelLoadViews.ResumeLayout(false);
         this.m_panelLoadViews.PerformLayout();
         this.m_panelLoadViewsFail.ResumeLayout(false);
         this.m_panelLoadViewsFail.PerformLayout();
         this.ResumeLayout(false);

      }
      #endregion Designer

      /// <summary>
      /// Controls are created here and not in the constructor, so the handlers and LoadStrings
      /// depend on this having run first; ItemCheck is attached only after the list exists.
      /// </summary>
      public override void InitializeForm()
      {
         InitializeComponent();

         m_listBoxViews.ItemCheck += new ItemCheckEventHandler( listBoxViews_ItemCheck );
      }

      /// <summary>
      /// Releases the unmanaged resources used by Window and optionally releases the managed resources.
      /// </summary>
      /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
      protected override void Dispose( bool disposing )
      {
         if ( disposing )
         {
            if ( components != null )
               components.Dispose();
         }
         base.Dispose( disposing );
      }
   }
}
