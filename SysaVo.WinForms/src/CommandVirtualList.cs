/*
 * Enumerates the integers 0 through count minus one as boxed values; it starts before the first,
 * so MoveNext must run before Current.
 */
using System.Collections;
namespace SysaVo.WinForms.Internal
{
	public sealed class CommandVirtualList : IEnumerator
	{
		private int count;
		private int last;

		internal CommandVirtualList(int count)
		{
			this.count = count;

			last = -1;
		}


		object IEnumerator.Current
		{
			get
			{
				return last;
			}
		}

		private int Current
		{
			get
			{
				return last;
			}
		}

		bool IEnumerator.MoveNext()
		{
			if (last < count - 1)
			{
				++last;
				return true;
			}
			else
				return false;
		}

		void IEnumerator.Reset()
		{
			last = -1;
		}
	}
}
