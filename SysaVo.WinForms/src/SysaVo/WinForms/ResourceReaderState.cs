/*
 * Groups a resource set, a memory stream and a binary reader behind plain get and set methods,
 * with no logic linking the three. Because it is a struct, each copy holds its own three
 * references, so calling a setter on one copy leaves other copies unchanged.
 */
using System.IO;
using System.Resources;

namespace SysaVo.WinForms
{
    internal struct ResourceReaderState
    {
        private ResourceSet _resourceSet;
        private MemoryStream _memoryStream;
        private BinaryReader _binaryReader;

        internal ResourceSet GetResourceSet()
        {
            return _resourceSet;
        }

        internal void SetResourceSet(ResourceSet resourceSet)
        {
            _resourceSet = resourceSet;
        }

        internal MemoryStream GetMemoryStream()
        {
            return _memoryStream;
        }

        internal void SetMemoryStream(MemoryStream memoryStream)
        {
            _memoryStream = memoryStream;
        }

        internal BinaryReader GetBinaryReader()
        {
            return _binaryReader;
        }

        internal void SetBinaryReader(BinaryReader binaryReader)
        {
            _binaryReader = binaryReader;
        }
    }
}
