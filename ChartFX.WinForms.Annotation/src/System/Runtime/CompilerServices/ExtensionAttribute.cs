/*
 * Supplies the attribute type the compiler applies when compiling extension methods.
 */
using System;

namespace System.Runtime.CompilerServices
{
    class ExtensionAttribute : Attribute { }
}
