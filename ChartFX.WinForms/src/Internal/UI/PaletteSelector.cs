/*
PaletteSelector de Chart

Descripción:
Contiene el archivo de la clase "PaletteSelector", la cual
corresponde al menú desplegable que muestra la paleta de colores que se utiliza para la gráfica
y permite la selección de una de las paletas disponibles.
*/

using System;
using System.Windows.Forms;
using System.Drawing;

namespace ChartFX.WinForms.Internal.UI
{
  /// <summary>
  /// Drop-down body for the palette menu: one strip row per palette name, clicking a row sets the
  /// chart palette and closes the menu.
  /// </summary>
  internal class PaletteSelectorForm : DropDownMenuForm
  {
    internal const int ItemWidth = 100;
    internal const int ItemHeight = 20;

    /// <summary>
    /// Row of the strip that carries only the palette name in Key and its row index; the row
    /// picture comes from the shared DisplayImage.
    /// </summary>
    private sealed class PaletteListItem : ImageListItem
    {
      public PaletteListItem(string aKey, int index) : base(null, false, index)
      {
        Key = aKey;
      }
    }

    /// <summary>
    /// Variables
    /// </summary>
    #region PaletteSelector Members

    //Control que organiza las imágenes de cada paleta disponible
    private ImageStrip m_paletteList;
    private System.ComponentModel.IContainer components = null;

    #endregion
    /// <summary>
    /// Managed Methods
    /// </summary>
    #region PaletteSelector Methods

    //Constructor de la clase
    public PaletteSelectorForm()
    {
    }

    private void LoadInitialList()
    {
      // The list is built once per form, so reopening the menu keeps the rows and the initial
      // selection.
      if (m_paletteList.Items.Count > 0)
        return;

      // One column so row i lines up with the i-th preview band that BuildPreviewImage draws.
      m_paletteList.ColumnCount = 1;

      // Stays -1 when the current palette is not in PaletteNames, leaving no row selected.
      int index = -1;
      string currentPalette = Chart.Palette;
      string[] palettes = ((IContainerX)Chart).PaletteNames;

      for (int i = 0; i < palettes.Length; i++)
      {
        string palette = palettes[i];

        if (palette == currentPalette)
          index = i;

        m_paletteList.Items.Add(new PaletteListItem(palette, i));
      }

      m_paletteList.SelectedIndex = index;

    }

    public override void LoadState(object caller)
    {
        base.LoadState(caller);

        LoadInitialList();

        // Cell and image size must match the preview band size so each row shows exactly one
        // palette strip.
        m_paletteList.CellSize = new Size(ItemWidth, ItemHeight);
        m_paletteList.ImageSize = new Size(ItemWidth, ItemHeight);
        LoadPreviews();
    }

    //Método que crea la imagen de la paleta a partir de una serie
    //de imágenes similares
    public static Image BuildPreviewImage(string[] previewPalettes)
    {
        // One band per palette laid side by side, e.g. 5 palettes give a 500 x 20 bitmap with band
        // i starting at x = i * 100.
        Bitmap palette = new Bitmap(previewPalettes.Length * ItemWidth, ItemHeight);

        Graphics graphics = Graphics.FromImage(palette);

        for (int i = 0; i < previewPalettes.Length; ++i)
            Palette.DrawPreview(graphics, new Rectangle(i * ItemWidth, 0, ItemWidth, ItemHeight), previewPalettes[i]);
        
        // The bitmap itself is returned; the caller owns it and Dispose frees it through
        // DisplayImage.
        graphics.Dispose();

        return palette;
    }

    /// <summary>
    /// Runs on every LoadState, so the preview bitmap is rebuilt and the selection handler added
    /// each time the menu loads.
    /// </summary>
    private void LoadPreviews()
    {
      //Se crea la imagen de la paleta
      m_paletteList.DisplayImage = BuildPreviewImage(((IContainerX)Chart).PaletteNames);
      //Se ingresa el manejador de eventos para seleccionar paletas
      m_paletteList.AddSelectionChanged(new EventHandler(SelectStylePalette_SelectItem));
    }

    //Manejador para el evento de selección de paletas
    private void SelectStylePalette_SelectItem(object sender, EventArgs e)
    {
      //Se envía la notificación al grafico que se cambio la paleta
      Chart.Palette = ((PaletteListItem)m_paletteList.SelectedItem).Key;
      ((Form)ItemContainer.ContextMenu).Close();
    }

    //Realiza la carga de datos inicial
    public override void InitializeForm()
    {
      InitializeComponent();
    }

    //Libera recursos de forma forzada
    protected override void Dispose(bool disposing)
    {
      // The preview bitmap is built in code, so it is released here and not by the components
      // container.
      if (disposing)
      {
        if (m_paletteList != null && m_paletteList.DisplayImage != null)
          m_paletteList.DisplayImage.Dispose();
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    //Método que realiza la inicialización de los componentes
    private void InitializeComponent()
    {
      m_paletteList = new ImageStrip();
      this.SuspendLayout();
      //
      // m_paletteList
      //
      m_paletteList.AutoSizeEnabled = true;
      m_paletteList.ColumnCount = 3;
      m_paletteList.CellSize = new Size(0, 0);
      m_paletteList.ImageSize = new Size(0, 0);
      m_paletteList.DisplayImage = null;
      m_paletteList.Spacing = 10;
      m_paletteList.Location = new Point(0, 0);
      m_paletteList.Margin = new Padding(0);
      m_paletteList.Name = "m_paletteList";
      m_paletteList.Size = new Size(104, 264);
      m_paletteList.TabIndex = 2;
      //
      // PaletteSelector
      //
      this.AutoSize = true;
      this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      this.Controls.Add(m_paletteList);
      this.Name = "PaletteSelector";
      this.Size = new System.Drawing.Size(100, 200);
      this.Controls.SetChildIndex(m_paletteList, 0);
      this.ResumeLayout(false);

    }

    #endregion
  }
  
  //Clase necesaria para poder crear el menú que muestra la paleta
  //de colores
  internal class PaletteSelectorCtrl : MenuContainer<PaletteSelectorForm>
  {
    /// <summary>
    /// Size follows the palette form inside it.
    /// </summary>
    public PaletteSelectorCtrl()
    {
      this.AutoSize = true;
      this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
    }
  }
}
