/*
 * A read-only PropertyDescriptor with a fixed PropertyType. By default GetValue returns the
 * component itself, and setting and resetting do nothing. The value is never serialized and cannot
 * be reset.
 */
using System;
using System.ComponentModel;

namespace SysaVo.WinForms.Data.Internal
{
	public class TypedPropertyDescriptor: PropertyDescriptor
	{
		private Type m_type;
		public TypedPropertyDescriptor(string name, Type type)
			: base(name, null)
		{
			m_type = type;
		}

		public override Type PropertyType
		{
			get 
			{
				return m_type;
			}
		}

		public override object GetValue(object component)
		{
			return component;
		}

		public override bool IsReadOnly
		{
			get { return true; }
		}

		public override void ResetValue(object component)
		{
		}

		public override void SetValue(object component, object value)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override Type ComponentType
		{
			// ComponentType is null, so the descriptor is not tied to any component type.
			get { return null; }
		}
	}
}
