/*
 * Sequential Unicode record that IAssemblyCache.QueryAssemblyInfo fills by ref; field order and
 * types must match the native layout.
 */
using System.Runtime.InteropServices;

namespace MesaUtilities
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ASSEMBLY_INFO
    {
        public uint cbAssemblyInfo;
        public uint dwAssemblyFlags;
        public ulong uliAssemblySizeInKB;
        public string pszCurrentAssemblyPathBuf;
        public uint cchBuf;
    }
}
