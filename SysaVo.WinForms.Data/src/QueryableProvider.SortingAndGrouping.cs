/*
 * Translates grid sorting and grouping settings into LINQ lambda expressions over the query's
 * element type. ApplyGroupping checks every available field, stores one GroupLevel per grouping
 * field in cachedItems and replaces dataFields. ApplySorting reads cachedItems and dataFields, so
 * the group levels it turns into sort keys are the ones the last ApplyGroupping call left. It
 * builds cachedRows from per-field keys, then group keys, then the overall sorting expression.
 * Both return false when a field has a value delegate or an expression kind they cannot translate,
 * and the static helpers check operand trees and bring argument expressions to one common type.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Data.Linq;
using SysaVo.WinForms.Data;
using SysaVo.WinForms.Data.Internal;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms.Data
{
	public partial class QueryableProvider : IQueryableDataProvider, IObservableDataProvider, IRandomAccessDataProvider, IUpdateableDataProvider
	{
		/// <summary>
		/// Ordered from widest to narrowest. Example: int then double picks double, because double
		/// comes first; decimal then int keeps decimal, because the scan stops at decimal.
		/// </summary>
		static readonly Type[] WideningOrder = { typeof(decimal), typeof(double), typeof(float), typeof(ulong), typeof(long), typeof(uint), typeof(int) };

		#region helper methods

		/// <summary>
		/// A null operand counts as supported. The tree is rejected if any node at any depth has
		/// one of the four listed IDs.
		/// </summary>
		static bool IsSupportedOperand(IOperand operand)
		{
			if (operand == null)
				return true;
			if (operand.ID.Equals("sameWeek") || operand.ID.Equals("weekOfMonth") || operand.ID.Equals("dayOfWeek") || operand.ID.Equals("ticks"))
				return false;
			if (operand.Children != null)
				for (int i = 0; i < operand.Children.Length; i++)
				{
					var child = operand.Children[i];
					if (!IsSupportedOperand(child))
						return false;
				}
			return true;
		}

		static void ConvertArguments(ref Expression[] exps)
		{
			ConvertArgumentsToType(ref exps, null, false);
		}

		/// <summary>
		/// With keepType the given type is used unchanged and nullability is not tracked. Otherwise
		/// the type starts from type, or from the first argument's type, and is widened through
		/// WideningOrder argument by argument.
		/// </summary>
		static void ConvertArgumentsToType(ref Expression[] exps, Type type, bool keepType)
		{
			Type current = type;
			bool isNullable = false;
			if (!keepType)
			{
				for (int i = 0; i < exps.Length; i++)
				{
					var exp = exps[i];
					Type optionType = exp.Type;
					if (exp.Type.IsGenericType && exp.Type.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
					{
						isNullable = true;
						optionType = exp.Type.GetGenericArguments()[0];
					}
					if (current == null)
					{
						current = optionType;
						continue;
					}
					if (current == optionType)
						continue;
					foreach (Type wider in WideningOrder)
					{
						if (current == wider)
							break;
						if (optionType == wider)
						{
							current = optionType;
							break;
						}
					}
				}
			}
			// Lifts the result if any argument was nullable. Example: int? and double give current
			// int, then double, then double?.
			if (isNullable && !current.IsGenericType && current.IsValueType)
				current = typeof(Nullable<>).MakeGenericType(current);
			for (int i = 0; i < exps.Length; i++)
			{
				var exp = exps[i];
				if (current == exp.Type)
					continue;
				// Only arguments whose type differs from the chosen one get an explicit Convert
				// node.
				exps[i] = Expression.Convert(exp, current);
			}
		}
		#endregion

		bool IQueryableDataProvider.ApplySorting(IIndexableEnumerable<DataField> availableFields, ISortingExpression sortings, IIndexableEnumerable<DataField> sortedFields)
		{
			// Cleared first, so any early false return leaves no sort rows from an earlier call.
			cachedRows = null;
			BindDataFields(sortedFields);

			// Lambdas are built over baseQuery's element type when it exists.
			Type type = baseQuery != null ? baseQuery.ElementType : Query.ElementType;
			ResetModifiedQuery();
			List<CachedRow> sortingsList = new List<CachedRow>();
			if (availableFields != null)
				foreach (var fld in availableFields)
				{
					// A field whose values come from a delegate cannot be expressed in the query,
					// so the whole sort is rejected.
					if (fld.GetValueDelegate != null)
						return false;
					// With no sorting expression, the row carries only the field and no lambda.
					if (fld.SortingExpression == null)
					{
						CachedRow row = new CachedRow();
						row.AddSortExpression(fld);
						sortingsList.Add(row);
						continue;
					}
					var lambda = fld.SortingExpression as LambdaSortingExpression;
					if (lambda != null)
					{
						CachedRow zLambda = new CachedRow();
						zLambda.SetExpression(RewriteLambda(lambda.Expression, type));
						zLambda.AddSortExpression(fld);
						sortingsList.Add(zLambda);
						continue;
					}
					var field = fld.SortingExpression as TreeDataFieldSortingExpression;
					if (field == null)
						return false;
					CachedRow zField = new CachedRow();
					zField.SetExpression(CreateLambdaExpression(field.Tree, type));
					zField.AddSortExpression(fld);
					sortingsList.Add(zField);
				}

			int keyIndex = 0;
			if (cachedItems != null)
				foreach (GroupLevel level in cachedItems)
				{
					DataField groupField = level.Field;
					if (groupField.SortingExpression != null)
					{
						var lambda = groupField.SortingExpression as LambdaSortingExpression;
						if (lambda != null)
						{
							CachedRow zLambda = new CachedRow();
							zLambda.SetExpression(RewriteLambda(lambda.Expression, type));
							zLambda.AddSortExpression(groupField);
							sortingsList.Add(zLambda);
							continue;
						}
						var field = groupField.SortingExpression as TreeDataFieldSortingExpression;
						if (field == null)
							return false;
						CachedRow zField = new CachedRow();
						zField.SetExpression(CreateLambdaExpression(field.Tree, type));
						zField.AddSortExpression(groupField);
						sortingsList.Add(zField);
						continue;
					}
					CachedRow z = new CachedRow();
					z.AddSortExpression(groupField);
					ParameterExpression pe = Expression.Parameter(type, "item");
					string key = groupField.DataPath;
					bool useGroups;
					// Uses the dataFields stored by ApplyGroupping.
					var grpExp = groupField.GroupMembership.GetGroupExpression(dataFields, groupField.SortDirection, out useGroups) as TreeGroupingExpression;
					if (!useGroups)
						return false;
					// Tree-grouped levels are read from generated properties: the second such
					// level reads _GroupKey1. Other levels read the field's DataPath property.
					if (grpExp != null)
						key = String.Format("{0}{1}", "_GroupKey", keyIndex++);
					MemberExpression me = Expression.Property(pe, key);
					z.SetExpression(Expression.Lambda(me, new ParameterExpression[] { pe }));
					sortingsList.Add(z);
				}

			// The overall sorting is appended after all per-field and group rows, so it is the
			// last key.
			if (sortings != null)
			{
				var lambda = sortings as LambdaSortingExpression;
				if (lambda != null)
				{
					CachedRow zLambda = new CachedRow();
					zLambda.SetExpression(RewriteLambda(lambda.Expression, type));
					sortingsList.Add(zLambda);
				}
				else
				{
					var tree = sortings as TreeSortingExpression;
					if (tree == null)
						return false;
					CachedRow zTree = new CachedRow();
					zTree.SetExpression(CreateLambdaExpression(tree.Tree, type));
					sortingsList.Add(zTree);
				}
			}

			if (sortingsList.Count > 0)
				cachedRows = sortingsList.ToArray();
			// True only when at least one sort row was built.
			return !(cachedRows == null);
		}

		bool IQueryableDataProvider.ApplyGroupping(IIndexableEnumerable<DataField> groups, IIndexableEnumerable<DataField> availableFields)
		{
			// Cleared first, so an early false return leaves no group levels from an earlier call.
			cachedItems = null;
			// Replaced on each call; ApplySorting later reads this collection.
			dataFields = new DataFieldCollection();
			dataFields.AddRange(availableFields);
			ResetModifiedQuery();
			foreach (var field in availableFields)
			{
				if (field.GetValueDelegate != null)
					return false;
				// Fields that are not grouped may still aggregate, except with "Last".
				if (groups == null || !Enumerable.Contains(groups, field))
				{
					if (field.AggregationMethod != null && field.AggregationMethod.Key.Equals("Last"))
						return false;
					continue;
				}
				bool useGroups;
				TreeGroupingExpression grp = field.GroupMembership.GetGroupExpression(availableFields, field.SortDirection, out useGroups) as TreeGroupingExpression;
				if (!useGroups)
					return false;
				// A grouping tree that holds an unsupported operand makes the whole grouping fail.
				if (grp != null && !IsSupportedOperand(grp.Tree))
					return false;
			}

			List<GroupLevel> ad = new List<GroupLevel>();
			ParameterExpression pe = Expression.Parameter(Query.ElementType, "item");
			if (groups != null)
				foreach (DataField field in groups)
				{
					if (field.GetValueDelegate != null)
						return false;
					// Count fields add no group level.
					if (field is CountDataField)
						continue;
					string key = field.ID;
					GroupLevel data = new GroupLevel();
					// Each level's key selector reads the field's DataPath property from Query's
					// element type.
					data.Expression = Expression.Lambda(Expression.Property(pe, field.DataPath), new ParameterExpression[] { pe });
					data.Field = field;
					data.Name = key;
					ad.Add(data);
				}
			// No levels gives null, so the method returns false.
			cachedItems = ad.Count == 0 ? null : ad.ToArray();
			BindDataFields(availableFields);
			return !(cachedItems == null);
		}

		#region [IObservableDataProvider]
		public event ListChangedEventHandler DataChanged
		{
			// Add and remove lock on the instance, so concurrent subscriptions do not lose
			// handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				dataChangedHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				dataChangedHandler -= value;
			}
		}
		#endregion

	}
}
