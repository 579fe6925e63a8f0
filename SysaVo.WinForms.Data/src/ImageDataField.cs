/*
 * Describes data fields that hold images. It accepts Image types and byte arrays and refuses every
 * role except display and aggregation. When rows are grouped, it yields the first value of the
 * group unchanged.
 */
using System;
using System.Drawing;

using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Data.Internal;

namespace SysaVo.WinForms.Data
{
	/// <summary>
	/// A field whose values are images (Image objects or image bytes). It is shown but not used to
	/// filter, sort, group or pivot; a group shows the first image of its rows.
	/// </summary>
	public sealed class ImageDataField : DataField
	{
		private IAggregationMethod m_aggregationMethod;

		public ImageDataField()
		{
			Type = typeof(Image);
		}

		public static bool SupportsDataType(Type type)
		{
			type = GetUnderlyingType(type);
			// Any Image subclass, such as Bitmap, qualifies, and byte[] is taken as image data.
			return typeof(Image).IsAssignableFrom(type) || type == typeof(byte[]);
		}

		protected override bool IsFilterableType { get { return false; } }

		protected override bool IsSortableType { get { return false; } }

		protected override bool IsGroupableType { get { return false; } }

		protected override bool IsPivotableType { get { return false; } }

		protected internal override ILeafOperand CreateLeafOperand(object value)
		{
			// Expressions need leaf operands, so refusing here keeps image fields out of filters
			// and computed values.
			throw new NotSupportedException("Image fields cannot be used in expressions.");
		}

		protected internal override ILeafOperand CreateLeafOperand()
		{
			throw new NotSupportedException("Image fields cannot be used in expressions.");
		}

		public override IAggregationMethod AggregationMethod
		{
			// Created on first read, so a field with no setting aggregates with FirstAggregation;
			// setting null restores that default on the next read.
			get { return m_aggregationMethod ?? (m_aggregationMethod = new FirstAggregation<object>()); }
			set { m_aggregationMethod = value; }
		}

		internal protected override object AggregateGroup(IDataGroup group)
		{
			// The identity selector passes each value through unconverted.
			return Aggregate<object>(group, (IAggregationMethod<object>)AggregationMethod, value => value);
		}

		protected override IAggregationMethod[] DefaultAggregationMethodList
		{
			get { return new IAggregationMethod[] { new FirstAggregation<object>() }; }
		}

		public override IGroupMembership GroupMembership
		{
			// Always null, and assignments are dropped, so image fields never take a group
			// membership.
			get { return null; }
			set { }
		}

		protected override IGroupMembership[] DefaultGroupMembershipList
		{
			get { return new IGroupMembership[0]; }
		}
	}
}
