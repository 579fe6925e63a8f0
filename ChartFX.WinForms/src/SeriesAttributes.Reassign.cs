namespace ChartFX.WinForms
{
	public partial class SeriesAttributes
	{
		/// <summary>
		/// Points the study and the statistics calculator of this series back at it after the
		/// series was (re)placed in a collection.
		/// </summary>
		internal void Reassign()
		{
			if (this.study != null)
				this.study.OwnerSeries = this;
			if (this.calculator != null)
				this.calculator.SetAttributes(this);
		}
	}
}
