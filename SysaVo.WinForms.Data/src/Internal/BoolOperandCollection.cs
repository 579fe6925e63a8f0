/*
 * Helpers that take apart and build boolean expression trees. Split walks nested binary nodes of
 * one operator type T and collects every other operand, left to right, into a
 * BoolOperandCollection. Join builds a T node from two operands and treats null as an absent side.
 * RemoveNot strips a chain of Not wrappers and reports whether their count was odd.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections.Generic;

using SysaVo.WinForms;
using SysaVo.WinForms.Data.Expressions;

namespace SysaVo.WinForms.Data.Internal
{
	internal static class BoolOperandsUtils
	{
		private static void SplitRecursive<T>(IOperand<bool> tree, ref BoolOperandCollection list) where T : BinaryOperation<bool, bool>
		{
			// A node of any other type, including a different binary operator, counts as a leaf
			// and ends this branch.
			BinaryOperation<bool, bool> operation = tree as T;
			if (operation == null)
			{
				list.Add(tree);
				return;
			}
			SplitRecursive<T>(operation.LeftHandOperand, ref list);
			SplitRecursive<T>(operation.RightHandOperand, ref list);
		}

		/// <summary>
		/// Example: Not(Not(Not(x))) returns x with negate true, and Not(Not(x)) returns x with
		/// negate false.
		/// </summary>
		public static IOperand<bool> RemoveNot(IOperand<bool> tree, out bool negate)
		{
			IOperand<bool> ret = tree;
			bool shouldNegate = false;
			Not not = ret as Not;
			while (not != null)
			{
				shouldNegate = !shouldNegate;
				ret = not.Operand;
				not = ret as Not;
			}
			negate = shouldNegate;
			return ret;
		}

		public static IOperand<bool> Join<T>(IOperand<bool> left, IOperand<bool> right) where T : BinaryOperation<bool, bool>, new()
		{
			// Because null means "nothing yet", folding with Join from a null accumulator returns
			// the first operand unchanged; a node is made only once both sides exist.
			if (left == null)
				return right;
			else if (right == null)
				return left;
			T ret = new T();
			ret.LeftHandOperand = left;
			ret.RightHandOperand = right;
			return ret;
		}

		public static BoolOperandCollection Split<T>(IOperand<bool> tree) where T : BinaryOperation<bool, bool>
		{
			BoolOperandCollection coll = new BoolOperandCollection();
			SplitRecursive<T>(tree, ref coll);
			return coll;
		}
	}

	internal class BoolOperandCollection : List<IOperand<bool>>
	{
	}
}
