/*

PivotingForm DE CHART FX

Descripción:
Contiene la implementación del formulario el cual presenta las opciones de PIVOTE del gráfico.

*/

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using SysaVo.WinForms.Data;

namespace ChartFX.WinForms.Internal.UI
{
/// <summary>
/// Class Pivot Form presenta las opciones de Pivoteo al usuario
/// </summary>
internal class PivotingForm : DropDownMenuForm
{
  #region Variables

  /// <summary>
  /// Kept from LoadState; not read elsewhere in this class.
  /// </summary>
  object m_caller;

  DataField m_field;
  DataFieldCollection m_pivotCollection;

  private System.ComponentModel.IContainer components;
  private System.Windows.Forms.Label m_labelGroupData;
  private SysaVo.WinForms.Internal.UI.DropDownImageButton m_functionComboBox;
  private System.Windows.Forms.Panel m_panelGroupMembership;
  private System.Windows.Forms.Panel m_moustroPanel;

  #endregion


  #region Initialization

  protected override void LoadStrings(IAmbient ambient)
  {
    m_labelGroupData.Text = ((SysaVo.WinForms.Internal.IStringAmbient)ambient).GetStringFromTable("GroupBy");
  }

  public override void LoadState(object caller)
  {
    base.LoadState(caller);
    m_caller = caller;

    // Both values come from the menu item that opened this drop-down; the form only edits the
    // field it is given.
    m_field = ((PivotingMenuItem)(object)ItemContainer.MenuItem).BoundField;
    m_pivotCollection = ((PivotingMenuItem)(object)ItemContainer.MenuItem).ActiveFields;

    //En caso de que el diccionario de pivoteo contenga el campo asociado
    //con la entrada de datos (m_field), se habilita el control moustro.
    m_moustroPanel.Visible = m_pivotCollection.Contains(m_field);

    // Group options are built only for a field that is active for pivoting; otherwise the panel
    // stays hidden and empty.
    if (m_moustroPanel.Visible)
    {
      FillComboBox();
    }
  }

  #endregion


  #region Events

  /// <summary>
  /// Also counts the group input control's macro editor drop-down, so the menu is not treated as
  /// closable while that list is open.
  /// </summary>
  public override bool HasDependantWindows
  {
    get
    {
      GroupMembershipUserControl groupControl = null;

      // Only the first control of the panel is checked, matching PrepareModeView, which adds one
      // input control.
      if (m_panelGroupMembership.Controls.Count > 0)
        groupControl = m_panelGroupMembership.Controls[0] as GroupMembershipUserControl;

      if (base.HasDependantWindows)
        return true;

      if (groupControl != null)

        return groupControl.MacroEdit.IsDropDownVisible;

      else
        return false;
    }
    set
    {
      base.HasDependantWindows = value;
    }
  }

  #endregion

  #region User Interface Methods

  /// <summary>
  /// Método para llenar los controles de selección de función estadística
  /// </summary>
  private void FillComboBox()
  {
    PrepareModeView();
  }

  /// <summary>
  /// Carga las opciones de agrupación del campo y los controles de entrada de la opción actual
  /// </summary>
  private void PrepareModeView()
  {
    m_functionComboBox.Items.Clear();
    m_panelGroupMembership.Controls.Clear();
    // The handler is detached while options and selection are loaded, so setting SelectedValue
    // below does not write back to the field or repaint the chart.
    m_functionComboBox.SelectedValueChanged -= new EventHandler(fieldPivot_SelectedIndexChanged);

    if (m_field != null)
    {
      foreach (DataField.IGroupMembership groupMembership in m_field.GroupMembershipList)
      {
        SysaVo.WinForms.Internal.UI.DropDownButtonOption option = new SysaVo.WinForms.Internal.UI.DropDownButtonOption();
        option.Value = groupMembership;
        option.Text = groupMembership.Name;
        m_functionComboBox.Items.Add(option);

        // Marks the field's current grouping as selected; a null entry still gets an option but is
        // never selected.
        if (groupMembership != null && groupMembership.Equals(m_field.GroupMembership))
          m_functionComboBox.SelectedValue = groupMembership;
      }

      // Input controls are for the grouping the field already has, not the option shown first.
      m_panelGroupMembership.Controls.Add(((SysaVo.WinForms.Data.Internal.IGroupMembershipEx)m_field.GroupMembership).GetInputControls());
    }

    m_functionComboBox.SelectedValueChanged += new EventHandler(fieldPivot_SelectedIndexChanged);
    SysaVo.WinForms.Internal.UI.ControlStyleUtils.ApplyStandardControlStyles(this, true);
  }

  void fieldPivot_SelectedIndexChanged(object sender, EventArgs e)
  {
    // A cleared selection changes nothing on the field.
    if (m_functionComboBox.SelectedValue == null)
      return;

    //Se asigna el valor seleccionado en el combobox a m_field.GroupMembership
    m_field.GroupMembership = (DataField.IGroupMembership)m_functionComboBox.SelectedValue;

    //Se cargan los controles de entrada para la función escogida
    m_panelGroupMembership.Controls.Clear();
    // The old input controls are cleared first, so the panel holds one control for the new
    // grouping.
    m_panelGroupMembership.Controls.Add(((SysaVo.WinForms.Data.Internal.IGroupMembershipEx)m_field.GroupMembership).GetInputControls());

    SysaVo.WinForms.Internal.UI.ControlStyleUtils.ApplyStandardControlStyles(this, true);

    //Se indica que hubo un cambio en el gráfico
    Chart.Repaint(RepaintFlags.Invalidate | RepaintFlags.DataBind);
  }

  /// <summary>
  /// Controla el tamaño del menu
  /// </summary>
  public override Size DefaultSize
  {
    get
    {
      return new Size(273, 219);
    }
  }

  public override void InitializeForm()
  {
    InitializeComponent();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      if (components != null)
      {
        components.Dispose();
      }
    }
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    m_labelGroupData = new System.Windows.Forms.Label();
    m_functionComboBox = new SysaVo.WinForms.Internal.UI.DropDownImageButton();
    m_panelGroupMembership = new System.Windows.Forms.Panel();
    m_moustroPanel = new System.Windows.Forms.Panel();
    this.SuspendLayout();
    // 
    // m_labelGroupData
    // 
    this.m_labelGroupData.AutoSize = true;
    this.m_labelGroupData.Location = new System.Drawing.Point(4, 12);
    this.m_labelGroupData.Name = "m_labelGroupData";
    this.m_labelGroupData.Size = new System.Drawing.Size(74, 13);
    this.m_labelGroupData.TabIndex = 17;

    // 
    // m_functionComboBox
    // 
    this.m_functionComboBox.AlwaysPaintBorderAndArrow = true;
    this.m_functionComboBox.BackColor = System.Drawing.SystemColors.Control;
    this.m_functionComboBox.ButtonImage = null;
    this.m_functionComboBox.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(180)))), ((int)(((byte)(180)))), ((int)(((byte)(180)))));
    this.m_functionComboBox.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
    this.m_functionComboBox.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(217)))), ((int)(((byte)(240)))));
    this.m_functionComboBox.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
    this.m_functionComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
    this.m_functionComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
    this.m_functionComboBox.ItemsPerRow = 1;
    this.m_functionComboBox.Location = new System.Drawing.Point(106, 7);
    this.m_functionComboBox.Name = "m_dropDownGroupMembership";
    this.m_functionComboBox.RespectImageSize = false;
    this.m_functionComboBox.SelectedIndex = -1;
    this.m_functionComboBox.SelectedValue = null;
    this.m_functionComboBox.Size = new System.Drawing.Size(161, 23);
    this.m_functionComboBox.TabIndex = 19;
    this.m_functionComboBox.UseVisualStyleBackColor = false;
    // 
    // m_panelGroupMembership
    // 
    this.m_panelGroupMembership.Location = new System.Drawing.Point(0, 35);
    this.m_panelGroupMembership.Name = "m_panelGroupMembership";
    this.m_panelGroupMembership.Size = new System.Drawing.Size(273, 183);
    this.m_panelGroupMembership.TabIndex = 22;
    // 
    // m_contentPanel
    // 
    this.m_moustroPanel.AutoSize = true;
    this.m_moustroPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
    this.m_moustroPanel.Controls.Add(this.m_panelGroupMembership);
    this.m_moustroPanel.Controls.Add(this.m_functionComboBox);
    this.m_moustroPanel.Controls.Add(this.m_labelGroupData);
    this.m_moustroPanel.Location = new System.Drawing.Point(0, 6);
    this.m_moustroPanel.Margin = new Padding(0);
    this.m_moustroPanel.Name = "m_contentPanel";
    this.m_moustroPanel.Size = new System.Drawing.Size(273, 219);
    this.m_moustroPanel.TabIndex = 7;
    // 
    // PivotingForm
    // 
    this.Controls.Add(this.m_moustroPanel);
    this.Name = "PivotingForm";
    this.Size = new System.Drawing.Size(273, 219);
    this.Controls.SetChildIndex(this.m_moustroPanel, 0);
    this.ResumeLayout(false);
    this.PerformLayout();
  }
  #endregion


  #region Managed Methods

  #region Transform
  /* Metodos para la modificación de los atributos de Pivoteo  */

  /// <summary>
  /// Método para asociar un campo en específico como agrupador, junto con sus campos padre
  /// </summary>
  /// <param name="chart"></param>
  /// <param name="dataField"></param>
  internal static void AddToGrouping(Chart chart, DataField dataField)
  {
    // A field goes into Grouping only when absent and is taken out of Pivoting then, so it never
    // sits in both lists.
    if (!chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Contains(dataField))
    {
      chart.DataSourceSettings.DataAnalysisTransformer.Pivoting.Remove(dataField);
      chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Add(dataField);
    }

    // Walks up the parent chain, inserting each missing parent just before its child, so every
    // ancestor comes before its descendants in Grouping.
    while (dataField.ParentField != null)
    {
      // Taken before the insert, so the parent lands at the child's old slot and pushes the child
      // one place later.
      int index = chart.DataSourceSettings.DataAnalysisTransformer.Grouping.IndexOf(dataField);

      if (!chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Contains(dataField.ParentField))
      {
        chart.DataSourceSettings.DataAnalysisTransformer.Pivoting.Remove(dataField.ParentField);
        chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Insert(index, dataField.ParentField);
      }

      dataField = dataField.ParentField;
    }
  }

  /// <summary>
  /// Método para pasar el campo del diccionario de Grouping al diccionario de Pivot
  /// </summary>
  /// <param name="chart"></param>
  /// <param name="chartField"></param>
  internal static void MoveToPivoting(Chart chart, DataField chartField)
  {
    //Se verifica si el diccionario de Pivot tiene el campo (chartField)
    //asociado
    if (chart.DataSourceSettings.DataAnalysisTransformer.Pivoting.Contains(chartField))
      return;

    //Se elimina la asociacion del campo con el diccionario de Grouping
    //y se agrega el campo al diccionario de Pivot
    chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Remove(chartField);
    // Added only if absent from Pivoting; Remove on Grouping may find nothing to remove.
    chart.DataSourceSettings.DataAnalysisTransformer.Pivoting.Add(chartField);
  }

  /// <summary>
  /// Método usado para eliminar un campo del diccionario de Pivot por medio
  /// de la clave del campo
  /// </summary>
  /// <param name="chart"></param>
  /// <param name="dataField"></param>
  internal static void RemoveFromPivoting(Chart chart, DataField dataField)
  {
    // Returns quietly when the field is not pivoted.
    if (chart.DataSourceSettings.DataAnalysisTransformer.Pivoting.Contains(dataField) == false)
      return;
    chart.DataSourceSettings.DataAnalysisTransformer.Pivoting.Remove(dataField);
  }

  /// <summary>
  /// Método usado para remover un campo y sus descendientes del diccionario de grouping
  /// </summary>
  /// <param name="chart"></param>
  /// <param name="dataField"></param>
  internal static void RemoveFromGrouping(Chart chart, DataField dataField)
  {
    if (chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Contains(dataField) == false)
      return;

    chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Remove(dataField);

    // The last remaining X axis is never removed, even if bound to this field.
    if (chart.AxesX.Count > 1)
    {
      AxisX xAxis = FindAxisForField(chart, dataField);

      if (xAxis != null)
      {
        RemoveAxisX(chart, xAxis);
      }
    }

    // Children of the removed field are removed recursively with their own descendants and axes.
    for (int index = 0; index < chart.DataSourceSettings.DataAnalysisTransformer.Grouping.Count; index++)
    {
      DataField memberField = chart.DataSourceSettings.DataAnalysisTransformer.Grouping[index];

      if (memberField.ParentField == dataField)
      {
        RemoveFromGrouping(chart, memberField);
        // The recursive call shrinks the list, so the index steps back to re-read the item that
        // moved into this slot; deeper removals that shift earlier entries are not re-read.
        index--;
      }
    }
  }

  /// <summary>
  /// Método para buscar el Eje X específico para el campo dataField
  /// </summary>
  /// <param name="chart"></param>
  /// <param name="dataField"></param>
  /// <returns></returns>
  private static AxisX FindAxisForField(Chart chart, DataField dataField)
  {
    // The first axis bound to the field by Label or KeyLabel is returned, checked in axis order.
    foreach (AxisX axisX in chart.AxesX)
    {
      if (axisX.Bindings.Label == dataField)
      {
        return axisX;
      }
      if (axisX.Bindings.KeyLabel == dataField)
      {
        return axisX;
      }
    }

    return null;
  }

  /// <summary>
  /// Método que elimina un Eje X de la gráfica; si es el primero, el siguiente
  /// eje toma su lugar y las series que lo usaban pasan a usar ese eje
  /// </summary>
  /// <param name="chart"></param>
  /// <param name="axisX"></param>
  private static void RemoveAxisX(Chart chart, AxisX axisX)
  {
    // Only called when more than one X axis exists, so index + 1 below is valid when index is 0.
    int index = chart.AxesX.IndexOf(axisX);

    // Any axis but the first is removed directly with no series reassignment.
    if (index > 0)
    {
      chart.AxesX.Remove(axisX);
      return;
    }

    // The second axis is moved to slot 0 before the first is removed, so the main axis slot is
    // never empty.
    AxisX xAxis = chart.AxesX[index + 1];
    chart.AxesX.Remove(xAxis);
    chart.AxesX.Insert(index, xAxis);
    chart.AxesX.Remove(axisX);

    // Series still pointing at the removed axis, the default attributes included, are moved to the
    // axis that took its place.
    if (axisX == chart.AllSeries.Attributes.axisX)
    {
      chart.AllSeries.Attributes.axisX = xAxis;
    }

    foreach (SeriesAttributes series in chart.SeriesAttributes)
    {
      if (axisX == series.AxisX)
      {
        series.AxisX = xAxis;
      }
    }
  }
  #endregion

  #endregion
}

/*
 * Se crean los contenedores de menú asociados al pivoteo del gráfico.
 * 
 * */
internal class PivotingContainer : MenuContainer<PivotingForm>
{}
}
