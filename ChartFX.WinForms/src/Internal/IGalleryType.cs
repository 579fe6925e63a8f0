namespace ChartFX.WinForms.Internal 
{


	public interface IGalleryType : IGallery, IExtension 
	{

		//create, calls only once when Chart's IGalleryType gallery object is null
		int GetNumSeries(int gallery);
		/// <summary>
		/// gallery selects the variant whose flags are returned.
		/// </summary>
		GalleryProp GetProperties(int gallery);
		/// <summary>
		/// The type of param and of the return value depend on the requested attribute.
		/// </summary>
		object GetAttr(int gallery, GalleryAttribute attributes, object param, PaintMarkBase pms);

		/// <summary>
		/// logicalItems is indexed first by series, then by point.
		/// </summary>
		void Paint(PaintMarkBase pms, AttributesBase[] seriesAttributes, LogicalItem[][] logicalItems);
	}

}
