/*
 * Level-1 printer driver details, from a printer handle or from an entry of a driver list. Field
 * 0, the driver name, is the text a grid shows for this object.
 */
using System;
using System.Runtime.InteropServices;
namespace SelbeRix.Common.Printer
{
    public sealed class DriverInfo1 : SafeDriverInfo
    {
        public DriverInfo1(SafeHandle PrinterHandle)
            : base(PrinterHandle, 1)
        {
        }
        public DriverInfo1(IntPtr MemoryHandle)
            : base(MemoryHandle, 1)
        {
        }
        override public string ToString()
        {
            return GetStringField(0);
        }
    }
}
