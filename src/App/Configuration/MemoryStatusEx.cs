/*
 * Holds one snapshot of physical, page-file and virtual memory totals and free amounts, in a field
 * order meant for native marshalling.
 */
using System.Runtime.InteropServices;

namespace App.Configuration
{
    /// <summary>
    /// Sequential layout keeps the declared field order when marshalled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct MemoryStatusEx
    {
        public uint Length;
        public uint MemoryLoad;
        public ulong TotalPhysical;
        public ulong AvailablePhysical;
        public ulong TotalPageFile;
        public ulong AvailablePageFile;
        public ulong TotalVirtual;
        public ulong AvailableVirtual;
        public ulong AvailableExtendedVirtual;
    }
}
