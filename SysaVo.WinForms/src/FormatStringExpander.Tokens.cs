namespace SysaVo.WinForms.Internal
{
	public sealed partial class FormatStringExpander
	{
		/// <summary>
		/// A run of separator characters; it is hidden after a macro that expands to no value.
		/// </summary>
		public class SeparatorToken : Token
		{
			public SeparatorToken(string value)
			{
				Value = value;
			}

			public override bool IsSeparator { get { return true; } }

			public override bool IsField { get { return false; } }

			public override int Index { get { return 0; } }

			public override int Offset { get { return 0; } }

			/// <summary>
			/// A separator renders as its own text.
			/// </summary>
			public override void Expand(MacroExpanderDelegate expander)
			{
				RenderableItem = new TextItem(Value);
			}
		}

		/// <summary>
		/// Literal text of the format; a doubled brace in it stands for one brace.
		/// </summary>
		public class TextToken : Token
		{
			public TextToken(string value, bool escaped)
			{
				Value = escaped ? value.Replace("{{", "{") : value;
			}

			public override bool IsSeparator { get { return false; } }

			public override bool IsField { get { return false; } }

			public override int Index { get { return 0; } }

			public override int Offset { get { return 0; } }

			/// <summary>
			/// Literal text renders as itself.
			/// </summary>
			public override void Expand(MacroExpanderDelegate expander)
			{
				RenderableItem = new TextItem(Value);
			}
		}
	}
}
