/*
 * Carries the state of one validation pass. Its fixed inputs are the column counts, the random
 * data styles and the hint. Callers update the mutable results: the valid flag, the crosstab
 * choice, the problem and solution texts and a series configuration path.
 */
namespace ChartFX.WinForms.Internal
{
	public class ValidationInfo
	{
		private bool isStillValid;
		private bool tryCrosstab;
		private string seriesConfigPath;
		private string errorMessageProblem;
		private string errorMessageSolution;
		private ChartFX.WinForms.RandomDataStyles randomDataStyles;
		private ValidationColumnInfo columns;
		private long hint;

		public ValidationInfo(ValidationColumnInfo validationColumnInfo, ChartFX.WinForms.RandomDataStyles randomDataStyles, bool tryCrosstab, long hint)
		{
			// A new instance starts valid, with all three strings empty rather than null, so they
			// stay non-null until a caller assigns null.
			this.isStillValid = true;
			this.hint = hint;
			this.tryCrosstab = tryCrosstab;
			this.errorMessageProblem = this.seriesConfigPath = string.Empty;
			this.errorMessageSolution = string.Empty;
			this.randomDataStyles = randomDataStyles;
			this.columns = validationColumnInfo;
		}

		/// <summary>
		/// This overload passes a hint of 0.
		/// </summary>
		public ValidationInfo(ValidationColumnInfo validationColumnInfo, ChartFX.WinForms.RandomDataStyles randomDataStyles, bool tryCrosstab) : this(validationColumnInfo, randomDataStyles, tryCrosstab, 0)
		{
		}

		/// <summary>
		/// Returns the reference given to the constructor, which is not checked and so may be null.
		/// </summary>
		public ValidationColumnInfo Columns
		{
			get
			{
				return this.columns;
			}
		}

		public ChartFX.WinForms.RandomDataStyles Styles
		{
			get
			{
				return this.randomDataStyles;
			}
		}

		public bool IsStillValid
		{
			get
			{
				return this.isStillValid;
			}
			set
			{
				this.isStillValid = value;
			}
		}

		public bool TryCrosstab
		{
			get
			{
				return this.tryCrosstab;
			}
			set
			{
				this.tryCrosstab = value;
			}
		}

		public string ErrorMessageProblem
		{
			get
			{
				return this.errorMessageProblem;
			}
			set
			{
				this.errorMessageProblem = value;
			}
		}

		public string ErrorMessageSolution
		{
			get
			{
				return this.errorMessageSolution;
			}
			set
			{
				this.errorMessageSolution = value;
			}
		}

		public string SeriesConfigPath
		{
			get
			{
				return this.seriesConfigPath;
			}
			set
			{
				this.seriesConfigPath = value;
			}
		}

		/// <summary>
		/// The hint cannot change after construction, because unlike TryCrosstab it has no setter.
		/// </summary>
		public long Hint
		{
			get
			{
				return this.hint;
			}
		}
	}
}
