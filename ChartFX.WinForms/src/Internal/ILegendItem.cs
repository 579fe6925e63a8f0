namespace ChartFX.WinForms.Internal {
	/// <summary>
	/// A single entry in a legend box.
	/// </summary>
	public interface ILegendItem {
		LegendItemReference Parent{ get;}
		bool ContinousMarker{ get; }
		string KeyText{ get;}
		string LegendText{get;}
		int Index{ get;}
		ILegendItemCollection Collection{get;}
		/// <summary>
		/// Attributes used to draw this entry's marker.
		/// </summary>
		AttributesBase GetAttributes(PaintMarkBase pms);

		/// <summary>
		/// Should return true if a line needs to be stroked, if the backimage of the element supports it.
		/// </summary>
		/// <param name="attributes">Using the attributes, if this is a data point and given with ALT_01 mask, false is returned.</param>
		bool ShouldDrawLine(AttributesBase attributes);
	}
}
