/*
 * Base serializer that declares use of the binary formatter and treats element boundaries as
 * no-ops: OpenElement always succeeds and CloseElement does nothing, and both are virtual so
 * subclasses can override them.
 */
namespace SysaVo.WinForms.Internal
{
	public class PersistBinaryBase : SerializerBase
	{
		#region Constants

		protected const long LongZero		= 0;

		protected const byte ByteZero	= 0;
		protected const byte ByteOne	= 1;
		protected const byte ByteTwo	= 2;
		protected const byte ByteThree	= 3;

		#endregion
		public PersistBinaryBase()
		{}

		public override bool UsingBinaryFormatter
		{
			get {return true;}
		}

		public virtual bool OpenElement(string name)
		{
			return true;
		}


		public virtual void CloseElement()
		{
		}
	}
}
