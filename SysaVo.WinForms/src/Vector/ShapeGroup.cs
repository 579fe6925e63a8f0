/*
 * Acts as a switch container that draws only the children whose index matches the selected one.
 * SetValue picks the index and HandleChildValue stores each child's index in its m_parentData, so
 * both must run before Arrange for the choice to take effect.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace SysaVo.WinForms.Internal.Vector
{
	class ShapeGroup : ShapePanel
	{
		int shownChildIndex = -1;

		public ShapeGroup()
		{
		}

		public override void Arrange(IGraphicsEx graphics, RectangleF bounds, float globalOpacity, bool scale, ShapePaintInfo paintInfo)
		{
			bool noScale = true;
			foreach (Shape s in children)
			{
				int index;
				if (s.m_parentData != null)
					index = (int)s.m_parentData;
				else
				{
					// An unindexed child is drawn only if no earlier child has been drawn; taking
					// the selected index makes the check below match.
					if (!noScale)
						continue;
					index = shownChildIndex;
				}

				if (index == shownChildIndex)
				{
					RectangleF r = s.Bounds(ref bounds);
					s.Draw(graphics, ref r, ref r, globalOpacity, paintInfo);
					noScale = false;
				}
			}
		}

		public override bool SetValue(string valueName, object value)
		{
			switch (valueName)
			{
				case "P":
				case "Property":
					this.shownChildIndex = Convert.ToInt32(value);
					return true;
			}
			return base.SetValue(valueName, value);
		}

		public override bool HandleChildValue(object obj, string name, object val)
		{
			int l;
			if (name.StartsWith("S."))
				l = 2;
			else if (name.StartsWith("Switch."))
				l = 7;
			else
				return base.HandleChildValue(obj, name, val);

			// Strips the prefix, so "S.V" and "Switch.Value" both set the child's index; other
			// names after a prefix return false without reaching the base class.
			name = name.Substring(l);
			switch (name)
			{
				case "V":
				case "Value":
					((Shape)obj).m_parentData = Convert.ToInt32(val);
					return true;
			}
			return false;
		}
	}

}
