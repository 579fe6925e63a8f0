/*
 * Recursively turns an operand tree into a LINQ expression body over the lambda parameters, so a
 * filter or calculated column can be compiled or handed to a query provider. Leaves become either
 * a property path on the first parameter or a typed constant. Inner nodes translate all their
 * children first and then combine them according to the node's string ID. The instance field
 * isContextBound changes how the "ticks" and "timeOfDate" nodes are translated, and "first" defers
 * to BuildFirstValueExpression with the element type. Any ID without a case raises
 * NotImplementedException.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Globalization;
using SysaVo.WinForms.Data.Expressions;
using SysaVo.WinForms.Data.Internal;

namespace SysaVo.WinForms.Data
	{
	/// <summary>
	/// Represents the instance that will convert DL operand into linq expression
	/// </summary>
	public partial class QueryableProvider : IQueryableDataProvider, IObservableDataProvider, IRandomAccessDataProvider, IUpdateableDataProvider
		{
		protected Expression GetExpressionBody(IOperand tree, ParameterExpression[] parameters, Type elementType)
			{
			//if tree is null return null
			if (tree == null)
				return null;

			// Leaves are recognised by the ID string, not by type; a leaf bound to a data field
			// becomes a property access on parameters[0], so only the first parameter is ever read
			// by a leaf.
			if (tree.ID == "Leaf")
				{
				var leafOperand = tree as ILeafOperand;
				if (leafOperand != null && leafOperand.DataField != null)
					return Expression.Property(parameters[0], leafOperand.DataField.DataPath);

				// An unbound leaf is a literal; GetValue(null) supplies it, and its runtime type
				// becomes the constant's type when it is non-null.
				object val = tree.GetValue(null);
				Type type = null;
				if (val != null)
					type = val.GetType();
				else
					{
					// A null literal has no runtime type, so the type is read from the operand's
					// generic IOperand<T> interface instead, keeping the constant typed, for
					// example int rather than object, so later binary nodes can match it against a
					// field.
					foreach (Type interfaceType in tree.GetType().GetInterfaces())
						{
						if (interfaceType.IsGenericType && interfaceType.GetGenericTypeDefinition().Equals(typeof(IOperand<>)))
							{
							type = interfaceType.GetGenericArguments()[0];
							break;
							}
						}
					// Expression.Constant rejects null for a non-nullable value type, so for
					// example an IOperand<int> holding null becomes a constant of type int?
					// instead.
					if (type != null && type.IsValueType && Nullable.GetUnderlyingType(type) == null)
						type = typeof(Nullable<>).MakeGenericType(type);
					}
				return Expression.Constant(val, type);
				}

			// Children are translated before the parent (post-order), so recursion depth equals
			// tree depth, and every child is translated even when a case such as "first" ignores
			// the result.
			int childrenCount = tree.Children.Length;
			Expression[] children = new Expression[childrenCount];
			for (int i = 0; i < childrenCount; i++)
				children[i] = GetExpressionBody(tree.Children[i], parameters, elementType);

			switch (tree.ID)
				{
				case "addition":
					// ConvertArguments is applied before arithmetic and comparisons because
					// Expression.Add, Equal and the like throw when the two operand types differ,
					// for example int against int?.
					ConvertArguments(ref children);
					return Expression.Add(children[0], children[1]);
				case "and":
					// Expression.And, not AndAlso, so on bool operands both sides are always
					// evaluated; "or" below behaves the same way with Expression.Or.
					return Expression.And(children[0], children[1]);
				case "contains":
					var expression = children[0];
					// The first child becomes the instance on which string.Contains is called and
					// the second its argument; no ConvertArguments step is applied, so both must
					// already be strings.
					var containsMethod = typeof(string).GetMethod("Contains");
					return Expression.Call(expression, containsMethod, children[1]);
				case "division":
					ConvertArguments(ref children);
					return Expression.Divide(children[0], children[1]);
				case "endsWith":
					var expression2 = children[0];
					var endsWithMethod = typeof(string).GetMethod("EndsWith", new Type[] { typeof(string) });
					return Expression.Call(expression2, endsWithMethod, children[1]);
				case "equal":
					ConvertArguments(ref children);
					return Expression.Equal(children[0], children[1]);
				case "greaterThan":
					ConvertArguments(ref children);
					// Strings have no built-in ordering operators in expression trees, so the
					// comparison becomes string.Compare(left, right, ignoreCase) > 0; for example
					// "apple" against "Banana" with IgnoreCase true gives a negative result and
					// the node yields false.
					if (children[0].Type.Equals(typeof(string)))
						{
						// The node is cast to the project's own StringComparison type, not the
						// System enum, purely to read IgnoreCase; a node of another class would
						// throw InvalidCastException here.
						var comparison = (SysaVo.WinForms.Data.Expressions.StringComparison)tree;
						Type[] typeArgs = { typeof(string), typeof(string), typeof(bool) };
						var compareMethod = typeof(string).GetMethod("Compare", typeArgs);
						var methodCall = Expression.Call(compareMethod, children[0], children[1], Expression.Constant(comparison.IgnoreCase));
						var compareNumber = Expression.Constant(0);
						return Expression.GreaterThan(methodCall, compareNumber);
						}
					else
						return Expression.GreaterThan(children[0], children[1]);
				case "greaterThanEqual":
					ConvertArguments(ref children);
					if (children[0].Type.Equals(typeof(string)))
						{
						var comparison = (SysaVo.WinForms.Data.Expressions.StringComparison)tree;
						Type[] typeArgs = { typeof(string), typeof(string), typeof(bool) };
						var compareMethod = typeof(string).GetMethod("Compare", typeArgs);
						var methodCall = Expression.Call(compareMethod, children[0], children[1], Expression.Constant(comparison.IgnoreCase));
						var compareNumber = Expression.Constant(0);
						return Expression.GreaterThanOrEqual(methodCall, compareNumber);
						}
					else
						return Expression.GreaterThanOrEqual(children[0], children[1]);
				case "notNull":
					// The operand is made nullable first because comparing against
					// Expression.Constant(null, type) is only valid when the type can hold null.
					children[0] = WrapInNullable(children[0]);
					return Expression.NotEqual(children[0], Expression.Constant(null, children[0].Type));
				case "isNull":
					children[0] = WrapInNullable(children[0]);
					return Expression.Equal(children[0], Expression.Constant(null, children[0].Type));
				case "lessThan":
					ConvertArguments(ref children);
					if (children[0].Type.Equals(typeof(string)))
						{
						var comparison = (SysaVo.WinForms.Data.Expressions.StringComparison)tree;
						Type[] typeArgs = { typeof(string), typeof(string), typeof(bool) };
						var compareMethod = typeof(string).GetMethod("Compare", typeArgs);
						var methodCall = Expression.Call(compareMethod, children[0], children[1], Expression.Constant(comparison.IgnoreCase));
						var compareNumber = Expression.Constant(0);
						return Expression.LessThan(methodCall, compareNumber);
						}
					else
						return Expression.LessThan(children[0], children[1]);
				case "lessThanEqual":
					ConvertArguments(ref children);
					if (children[0].Type.Equals(typeof(string)))
						{
						var comparison = (SysaVo.WinForms.Data.Expressions.StringComparison)tree;
						Type[] typeArgs = { typeof(string), typeof(string), typeof(bool) };
						var compareMethod = typeof(string).GetMethod("Compare", typeArgs);
						var methodCall = Expression.Call(compareMethod, children[0], children[1], Expression.Constant(comparison.IgnoreCase));
						var compareNumber = Expression.Constant(0);
						return Expression.LessThanOrEqual(methodCall, compareNumber);
						}
					else
						return Expression.LessThanOrEqual(children[0], children[1]);
				case "multiplication":
					ConvertArguments(ref children);
					return Expression.Multiply(children[0], children[1]);
				case "not":
					// Expression.Not is a logical negation on bool operands and a bitwise
					// complement on integer operands.
					return Expression.Not(children[0]);
				case "notEqual":
					ConvertArguments(ref children);
					return Expression.NotEqual(children[0], children[1]);
				case "or":
					return Expression.Or(children[0], children[1]);
				case "sameDay":
					// Nullable DateTime operands are unwrapped through Value, so a null value
					// throws when the expression is evaluated; only the Date parts are compared,
					// so 23:59 and 00:01 of the same day match.
					if (children[0].Type.Equals(typeof(Nullable<DateTime>)))
						children[0] = Expression.Property(children[0], "Value");
					if (children[1].Type.Equals(typeof(Nullable<DateTime>)))
						children[1] = Expression.Property(children[1], "Value");
					return Expression.Equal(Expression.Property(children[0], "Date"), Expression.Property(children[1], "Date"));
				case "sameDayAndDayBefore":
					if (children[0].Type.Equals(typeof(Nullable<DateTime>)))
						children[0] = Expression.Property(children[0], "Value");
					if (children[1].Type.Equals(typeof(Nullable<DateTime>)))
						children[1] = Expression.Property(children[1], "Value");
					// True when both dates are equal or when the first date minus one day equals
					// the second, so the test is not symmetric: only a second operand lying on the
					// day before the first qualifies.
					var dateMethod = typeof(DateTime).GetMethod("AddDays");
					var sameDayExpression = Expression.Equal(Expression.Property(children[0], "Date"), Expression.Property(children[1], "Date"));
					var dateMethodCall = Expression.Call(Expression.Property(children[0], "Date"), dateMethod, Expression.Constant(-1d, typeof(double)));
					return Expression.Or(sameDayExpression,
									Expression.Equal(dateMethodCall, Expression.Property(children[1], "Date")));
				case "dateOfDateTime":
					if (children[0].Type.Equals(typeof(Nullable<DateTime>)))
						{
						// The nullable input is unwrapped to take its Date, then
						// ConvertArgumentsToType brings the result back to DateTime? so the node's
						// type matches the nullable field it came from.
						children[0] = Expression.Property(Expression.Property(children[0], "Value"), "Date");
						ConvertArgumentsToType(ref children, typeof(Nullable<DateTime>), true);
						return children[0];
						}
					return Expression.Property(children[0], "Date");
				case "sameHour":
					if (children[0].Type.Equals(typeof(Nullable<DateTime>)))
						children[0] = Expression.Property(children[0], "Value");
					if (children[1].Type.Equals(typeof(Nullable<DateTime>)))
						children[1] = Expression.Property(children[1], "Value");
					// Same hour means the same calendar date and the same Hour, so 10:59 today and
					// 10:05 tomorrow do not match.
					return Expression.And(Expression.Equal(Expression.Property(children[0], "Date"), Expression.Property(children[1], "Date")),
									Expression.Equal(Expression.Property(children[0], "Hour"), Expression.Property(children[1], "Hour")));
				case "sameMonth":
					if (children[0].Type.Equals(typeof(Nullable<DateTime>)))
						children[0] = Expression.Property(children[0], "Value");
					if (children[1].Type.Equals(typeof(Nullable<DateTime>)))
						children[1] = Expression.Property(children[1], "Value");
					return Expression.And(Expression.Equal(Expression.Property(children[0], "Year"), Expression.Property(children[1], "Year")),
									Expression.Equal(Expression.Property(children[0], "Month"), Expression.Property(children[1], "Month")));
				case "sameQuarter":
					if (children[0].Type.Equals(typeof(Nullable<DateTime>)))
						children[0] = Expression.Property(children[0], "Value");
					if (children[1].Type.Equals(typeof(Nullable<DateTime>)))
						children[1] = Expression.Property(children[1], "Value");
					// This quarter is a quarter of an hour: same date, same hour, and Minutes
					// integer-divided by 15 equal; 10:14 and 10:00 both give 0 and match, while
					// 10:15 gives 1.
					return Expression.And(Expression.And(Expression.Equal(Expression.Property(children[0], "Date"), Expression.Property(children[1], "Date")), Expression.Equal(Expression.Property(children[0], "Hour"), Expression.Property(children[1], "Hour"))),
									Expression.Equal(Expression.Divide(Expression.Convert(Expression.Property(Expression.Property(children[0], "TimeOfDay"), "Minutes"), typeof(int)), Expression.Constant(15)),
												  Expression.Divide(Expression.Convert(Expression.Property(Expression.Property(children[1], "TimeOfDay"), "Minutes"), typeof(int)), Expression.Constant(15))));
				case "sameWeek":
					if (children[0].Type.Equals(typeof(Nullable<DateTime>)))
						children[0] = Expression.Property(children[0], "Value");
					if (children[1].Type.Equals(typeof(Nullable<DateTime>)))
						children[1] = Expression.Property(children[1], "Value");
					Calendar sameWeekCalendar = new GregorianCalendar();
					// The culture's week rule and first day of week are read when the expression
					// is built and embedded as constants, so a later culture change does not
					// affect an already built expression.
					CalendarWeekRule sameWeekWeekRule = CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule;
					DayOfWeek sameWeekFirstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
					// Week numbers are taken modulo 52, so week 53 maps to 1 and can match week 1
					// of the following year.
					var sameWeekLeftOperand = Expression.Modulo(Expression.Call(Expression.Constant(sameWeekCalendar), typeof(GregorianCalendar).GetMethod("GetWeekOfYear"), children[0], Expression.Constant(sameWeekWeekRule), Expression.Constant(sameWeekFirstDayOfWeek)), Expression.Constant(52));
					var sameWeekRightOperand = Expression.Modulo(Expression.Call(Expression.Constant(sameWeekCalendar), typeof(GregorianCalendar).GetMethod("GetWeekOfYear"), children[1], Expression.Constant(sameWeekWeekRule), Expression.Constant(sameWeekFirstDayOfWeek)), Expression.Constant(52));
					var sameWeekLeftRightEqualsExpression = Expression.Equal(sameWeekLeftOperand, sameWeekRightOperand);
					var sameWeekAbsMethod = typeof(Math).GetMethod("Abs", new Type[] { typeof(double) });
					var sameWeekSubtraction = Expression.Call(children[0], typeof(DateTime).GetMethod("Subtract", new Type[] { typeof(DateTime) }), children[1]);
					// The absolute day difference below 8 stops equal week numbers from different
					// years matching; for example week 10 of two consecutive years lie about 364
					// days apart and fail this test.
					return Expression.And(sameWeekLeftRightEqualsExpression, Expression.LessThan(Expression.Call(sameWeekAbsMethod, Expression.Property(sameWeekSubtraction, "TotalDays")), Expression.Constant(8d, typeof(double))));
				case "sameYear":
					if (children[0].Type.Equals(typeof(Nullable<DateTime>)))
						children[0] = Expression.Property(children[0], "Value");
					if (children[1].Type.Equals(typeof(Nullable<DateTime>)))
						children[1] = Expression.Property(children[1], "Value");
					return Expression.Equal(Expression.Property(children[0], "Year"), Expression.Property(children[1], "Year"));
				case "startsWith":
					var expression1 = children[0];
					var startWithMethod = typeof(string).GetMethod("StartsWith", new Type[] { typeof(string) });
					return Expression.Call(expression1, startWithMethod, children[1]);
				case "subtraction":
					// Unlike addition, subtraction forces both operands to int rather than
					// unifying them with ConvertArguments.
					ConvertArgumentsToType(ref children, typeof(int), false);
					return Expression.Subtract(children[0], children[1]);
				case "within10Minutes":
					// Each "withinN" case follows the same pattern: both operands become DateTime,
					// the absolute TotalMinutes or TotalHours of their difference is taken, and
					// the bound is inclusive; 10:00 and 10:05:00 are within 5 minutes, 10:05:01
					// gives about 5.017 and is not.
					ConvertArgumentsToType(ref children, typeof(DateTime), true);
					var method3 = typeof(Math).GetMethod("Abs", new Type[] { typeof(double) });
					var subtraction3 = Expression.Call(children[0], typeof(DateTime).GetMethod("Subtract", new Type[] { typeof(DateTime) }), children[1]);
					return Expression.LessThanOrEqual(Expression.Call(method3, Expression.Property(subtraction3, "TotalMinutes")), Expression.Constant(10d, typeof(double)));
				case "within12Hours":
					ConvertArgumentsToType(ref children, typeof(DateTime), true);
					var method5 = typeof(Math).GetMethod("Abs", new Type[] { typeof(double) });
					var subtraction5 = Expression.Call(children[0], typeof(DateTime).GetMethod("Subtract", new Type[] { typeof(DateTime) }), children[1]);
					return Expression.LessThanOrEqual(Expression.Call(method5, Expression.Property(subtraction5, "TotalHours")), Expression.Constant(12d, typeof(double)));
				case "within15Minutes":
					ConvertArgumentsToType(ref children, typeof(DateTime), true);
					var method6 = typeof(Math).GetMethod("Abs", new Type[] { typeof(double) });
					var subtraction6 = Expression.Call(children[0], typeof(DateTime).GetMethod("Subtract", new Type[] { typeof(DateTime) }), children[1]);
					return Expression.LessThanOrEqual(Expression.Call(method6, Expression.Property(subtraction6, "TotalMinutes")), Expression.Constant(15d, typeof(double)));
				case "within1Hour":
					ConvertArgumentsToType(ref children, typeof(DateTime), true);
					var method4 = typeof(Math).GetMethod("Abs", new Type[] { typeof(double) });
					var subtraction4 = Expression.Call(children[0], typeof(DateTime).GetMethod("Subtract", new Type[] { typeof(DateTime) }), children[1]);
					return Expression.LessThanOrEqual(Expression.Call(method4, Expression.Property(subtraction4, "TotalHours")), Expression.Constant(1d, typeof(double)));
				case "within1Minute":
					ConvertArgumentsToType(ref children, typeof(DateTime), true);
					var method = typeof(Math).GetMethod("Abs", new Type[] { typeof(double) });
					var subtraction = Expression.Call(children[0], typeof(DateTime).GetMethod("Subtract", new Type[] { typeof(DateTime) }), children[1]);
					return Expression.LessThanOrEqual(Expression.Call(method, Expression.Property(subtraction, "TotalMinutes")), Expression.Constant(1d, typeof(double)));
				case "within30Minutes":
					ConvertArgumentsToType(ref children, typeof(DateTime), true);
					var method1 = typeof(Math).GetMethod("Abs", new Type[] { typeof(double) });
					var subtraction1 = Expression.Call(children[0], typeof(DateTime).GetMethod("Subtract", new Type[] { typeof(DateTime) }), children[1]);
					return Expression.LessThanOrEqual(Expression.Call(method1, Expression.Property(subtraction1, "TotalMinutes")), Expression.Constant(30d, typeof(double)));
				case "within5Minutes":
					ConvertArgumentsToType(ref children, typeof(DateTime), true);
					var method2 = typeof(Math).GetMethod("Abs", new Type[] { typeof(double) });
					var subtraction2 = Expression.Call(children[0], typeof(DateTime).GetMethod("Subtract", new Type[] { typeof(DateTime) }), children[1]);
					return Expression.LessThanOrEqual(Expression.Call(method2, Expression.Property(subtraction2, "TotalMinutes")), Expression.Constant(5d, typeof(double)));
				case "dayOfMonth":
					if (children[0].Type.Equals(typeof(Nullable<DateTime>)))
						children[0] = Expression.Property(children[0], "Value");
					// Day is returned as double? so it can be compared or combined with other
					// numeric nodes that use that type; monthOfYear and yearOfDate do the same.
					return Expression.Convert(Expression.Property(children[0], "Day"), typeof(Nullable<double>));
				case "dayOfWeek":
					if (children[0].Type.Equals(typeof(Nullable<DateTime>)))
						children[0] = Expression.Property(children[0], "Value");
					// DayOfWeek is already of type DayOfWeek, so this Convert leaves the value
					// unchanged.
					return Expression.Convert(Expression.Property(children[0], "DayOfWeek"), typeof(DayOfWeek));
				case "weekOfMonth":
					Calendar calendar = new GregorianCalendar();
					CalendarWeekRule weekRule = CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule;
					DayOfWeek firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
					if (children[0].Type.Equals(typeof(Nullable<DateTime>)))
						children[0] = Expression.Property(children[0], "Value");
					MethodCallExpression c1;

					// c1 is the week of year of the date itself, using the culture's rule and
					// first day of week.
					c1 = Expression.Call(Expression.Constant(calendar), typeof(GregorianCalendar).GetMethod("GetWeekOfYear"),
							children[0], Expression.Constant(weekRule), Expression.Constant(firstDayOfWeek));
					var calculateFirstDateMethod = typeof(DateTime).GetMethod("AddDays");
					// AddDays(1 - Day) moves the date back to the first of its month; for Day 17
					// it adds -16 days.
					var calculateFirstDateMethodCall = Expression.Call(children[0], calculateFirstDateMethod, Expression.Convert(Expression.Subtract(Expression.Constant(1), Expression.Property(children[0], "Day")), typeof(double)));
					var c2 = Expression.Call(Expression.Constant(calendar), typeof(GregorianCalendar).GetMethod("GetWeekOfYear"), calculateFirstDateMethodCall, Expression.Constant(weekRule), Expression.Constant(firstDayOfWeek));
					// Week of month is (week of date - week of the first of the month) + 1, so a
					// date in week 11 of a month starting in week 9 gives 3; the result is plain
					// double, not double? as for dayOfMonth.
					return Expression.Convert(Expression.Add(Expression.Subtract(c1, c2), Expression.Constant(1)), typeof(double));
				case "monthOfYear":
					if (children[0].Type.Equals(typeof(Nullable<DateTime>)))
						children[0] = Expression.Property(children[0], "Value");
					return Expression.Convert(Expression.Property(children[0], "Month"), typeof(Nullable<double>));
				case "yearOfDate":
					if (children[0].Type.Equals(typeof(Nullable<DateTime>)))
						children[0] = Expression.Property(children[0], "Value");
					return Expression.Convert(Expression.Property(children[0], "Year"), typeof(Nullable<double>));
				case "condition":
					// Only the two branches are unified, because Expression.Condition needs equal
					// branch types; the test in children[0] is used as it stands and must be bool.
					var branches = new[] { children[1], children[2] };
					ConvertArguments(ref branches);
					children[1] = branches[0];
					children[2] = branches[1];
					return Expression.Condition(children[0], branches[0], branches[1]);
				case "floor":
					ConvertArgumentsToType(ref children, typeof(double), true);
					var methodFloor = typeof(Math).GetMethod("Floor", new Type[] { typeof(double) });
					return Expression.Call(methodFloor, children[0]);
				case "round":
					ConvertArgumentsToType(ref children, typeof(double), true);
					MethodInfo methodRoundInfo = typeof(Math).GetMethod("Round",
						new Type[] { typeof(double), typeof(int), typeof(MidpointRounding) });
					// The second child supplies the digit count, cast to int, and midpoints round
					// away from zero, so 2.5 with 0 digits gives 3 where default banker's rounding
					// would give 2; Math.Round throws when digits is outside 0 to 15.
					return Expression.Call(methodRoundInfo, children[0],
						Expression.Convert(children[1], typeof(int)),
						Expression.Constant(MidpointRounding.AwayFromZero, typeof(MidpointRounding)));
				case "ticks":
					Type ticksType = children[0].Type;
					if (ticksType.Equals(typeof(Nullable<DateTime>)) || ticksType.Equals(typeof(Nullable<TimeSpan>)))
						children[0] = Expression.Property(children[0], "Value");
					// Outside a bound context the result is simply the Ticks property as long.
					if (!isContextBound)
						return Expression.Property(children[0], "Ticks");
					var ticksLeaf = tree.Children[0] as ILeafOperand;
					if (ticksLeaf != null && ticksLeaf.DataField == null)
						{
						object ticksValue = ticksLeaf.Value;
						if (ticksValue is DateTime)
							return Expression.Constant(((DateTime)ticksValue).Ticks - new DateTime(1900, 1, 1).Ticks, typeof(long));
						if (ticksValue is TimeSpan)
							return Expression.Constant(((TimeSpan)ticksValue).Ticks, typeof(long));
						}
					// Expression.Convert refuses DateTime to double directly but accepts unboxing
					// from object, so the value is routed through object twice, once here and once
					// in leftDateTimeTicks.
					children[0] = Expression.Convert(Expression.Convert(children[0], typeof(object)), typeof(DateTime));
					// 864000000000 is the number of ticks in a day (24 × 3600 × 10,000,000),
					// despite the variable name; a value treated as 1.5 days becomes
					// 1296000000000.
					var ticks = 864000000000L;
					var tickOfHour = Expression.Convert(Expression.Constant(ticks, typeof(long)), typeof(double));
					var leftDateTimeTicks = Expression.Convert(Expression.Convert(children[0], typeof(object)), typeof(double));
					return Expression.Multiply(leftDateTimeTicks, tickOfHour);
				case "timeOfDate":
					if (children[0].Type == typeof(Nullable<DateTime>))
						children[0] = Expression.Property(children[0], "Value");
					// Outside a bound context the time is kept and the date is stripped by
					// subtracting Date.Ticks, so the result is a DateTime on the zero-tick day
					// with the original clock time.
					if (!isContextBound)
						{
						MethodInfo clockTicks = typeof(DateTime).GetMethod("AddTicks");
						return Expression.Call(children[0], clockTicks, Expression.Multiply(Expression.Constant(-1L, typeof(long)), Expression.Property(Expression.Property(children[0], "Date"), "Ticks")));
						}
					var timeLeaf = tree.Children[0] as ILeafOperand;
					if (timeLeaf != null && timeLeaf.DataField == null)
						{
						object timeValue = timeLeaf.Value;
						if (timeValue != null)
							{
							// A literal value keeps its clock time but is moved onto the fixed
							// base date used by the "ticks" case, so literals and fields share one
							// baseline.
							DateTime dt = (DateTime)timeValue;
							//De ticks van een DateTimeType zetten naar het ticks incl baseDate
							return Expression.Constant(dt.AddTicks(-dt.Date.Ticks + new DateTime(1900, 1, 1).Ticks), typeof(DateTime));
							}
						}
					// The factors are ticks per hour, minute, second and millisecond, so ticks
					// below one millisecond are dropped from the sum.
					var hourTicks = Expression.Multiply(Expression.Convert(Expression.Property(children[0], "Hour"), typeof(long)), Expression.Constant(36000000000L, typeof(long)));
					var minuteTicks = Expression.Multiply(Expression.Convert(Expression.Property(children[0], "Minute"), typeof(long)), Expression.Constant(600000000L, typeof(long)));
					var secondTicks = Expression.Multiply(Expression.Convert(Expression.Property(children[0], "Second"), typeof(long)), Expression.Constant(10000000L, typeof(long)));
					var millisecondTicks = Expression.Multiply(Expression.Convert(Expression.Property(children[0], "Millisecond"), typeof(long)), Expression.Constant(10000L, typeof(long)));
					var timeTicks = Expression.Add(Expression.Add(hourTicks, minuteTicks), Expression.Add(secondTicks, millisecondTicks));
					// Dividing by ticks per day turns the time into a fraction of a day, for
					// example 06:00 gives 216000000000 / 864000000000 = 0.25, which is then passed
					// on as a DateTime through the same object-boxing route used for "ticks".
					var dayFraction = Expression.Divide(Expression.Convert(timeTicks, typeof(double)), Expression.Constant(864000000000d, typeof(double)));
					return Expression.Convert(Expression.Convert(dayFraction, typeof(object)), typeof(DateTime));
				case "first":
					// Only the first data field of the node matters here; the translated children
					// are ignored and BuildFirstValueExpression builds the expression from the
					// element type and the first parameter.
					var dataField = tree.GetDataFields()[0];
					return BuildFirstValueExpression(dataField, elementType, parameters[0]);
				case "abs":
					// A double? operand is unwrapped through Value, so a null throws at
					// evaluation; Math.Abs(double) is then picked as the first match returned by
					// QueryTranslator.FindMatchingMethods, and ceiling does the same with
					// Math.Ceiling.
					if (children[0].Type.Equals(typeof(Nullable<double>)))
						children[0] = Expression.Property(children[0], "Value");
					MethodInfo methodAbs = QueryTranslator.FindMatchingMethods(typeof(Math), new string[] { "Abs" }, new Type[] { typeof(double) })[0];
					return Expression.Call(methodAbs, children[0]);
				case "ceiling":
					if (children[0].Type.Equals(typeof(Nullable<double>)))
						children[0] = Expression.Property(children[0], "Value");
					MethodInfo methodCeiling = QueryTranslator.FindMatchingMethods(typeof(Math), new string[] { "Ceiling" }, new Type[] { typeof(double) })[0];
					return Expression.Call(methodCeiling, children[0]);
				default:
					throw new NotImplementedException(string.Format("Operand ID: {0} cannot be transformed into an expression", tree.ID));
				}
			}
		}
	}
