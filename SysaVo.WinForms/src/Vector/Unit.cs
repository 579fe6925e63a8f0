using System;
using System.Drawing;

namespace SysaVo.WinForms.Internal.Vector
{
    /// <summary>
    /// Describes a length as a value and a unit.
    /// </summary>
    public struct Unit
    {
        float m_value;
        UnitType m_unitType;

        /// <summary>
        /// Creates a Unit structure with the specified length and unit type.
        /// </summary>
        /// <param name="value">Value of the Unit.</param>
        /// <param name="unitType">The unit of the value.</param>
        public Unit(float value, UnitType unitType)
        {
            m_value = value;
            m_unitType = unitType;
        }

        /// <summary>
        /// Value of the Unit (Not including the UnitType).
        /// </summary>
        public float Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        /// <summary>
        /// An enumeration that specifies the unit of this Unit.
        /// </summary>
        public UnitType UnitType
        {
            get { return m_unitType; }
            set { m_unitType = value; }
        }

        /// <summary>
        /// Converts XAML source to a Unit structure.
        /// </summary>
        /// <param name="value">XAML value</param>
        public static Unit Parse(string value)
        {
            // A value with no suffix is in pixels. A bare "*" means 1 star, and "Auto" is stored
            // with a value of 1.
            var v_type = UnitType.Pixel;
            if (value.EndsWith("%"))
            {
                v_type = UnitType.Percentage;
                value = value.Substring(0, value.Length - 1);
            }
            else if (value.EndsWith("*"))
            {
                v_type = UnitType.Star;
                value = value.Substring(0, value.Length - 1);
                if (value.Length == 0)
                    value = "1";
            }
            else if (value == "Auto")
            {
                v_type = UnitType.Auto;
                value = "1";
            }

            return new Unit(VectorUtils.ParseFloat(value), v_type);
        }
        public override string ToString()
        {
            string v_unit;
            switch (m_unitType)
            {
                case UnitType.Pixel:
                    v_unit = "px";
                    break;
                case UnitType.Auto:
                    return "Auto";
                case UnitType.Percentage:
                    v_unit = "%";
                    break;
                default:
                    v_unit = "*";
                    break;
            }
            // Pixel values print with a "px" suffix, but Parse does not strip "px", so ToString
            // output does not always parse back.
            return m_value + v_unit;
        }
    }

    internal struct SizeSpec
    {
        public Unit Width;
        public Unit Height;
        /// <summary>
        /// MaxWidth and MaxHeight use 0 to mean no limit.
        /// </summary>
        public float ReservedC;
        public float MaxWidth;
        public float ReservedE;
        public float MaxHeight;

        /// <summary>
        /// Gets the absolute lengths of Width and Height.
        /// </summary>
        /// <param name="bounds">Available space.</param>
        /// <returns>Absolute size.</returns>
        public SizeF ResolveSize(RectangleF bounds)
        {
            // Only percentages are resolved against the bounds. Star and Auto values are returned
            // as their raw number, so "Auto" resolves to 1.
            var width = this.Width.Value;
            var height = this.Height.Value;

            if (this.Width.UnitType == UnitType.Percentage)
            {
                // For example, 50% of a 300-wide area gives 150.
                width *= bounds.Width / 100f;
            }
            if (this.Height.UnitType == UnitType.Percentage)
            {
                height *= bounds.Height / 100f;
            }
            if(MaxWidth != 0)
            {
                width = Math.Min(width, MaxWidth);
            }
            if (MaxHeight != 0)
            {
                height = Math.Min(height, MaxHeight);
            }

            return new SizeF(width, height);
        }

        public bool IsZero()
        {
            return Width.Value == 0 && Height.Value == 0;
        }
    }
}
