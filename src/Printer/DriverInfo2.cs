/*
 * Level-2 printer driver details, from a printer handle or from an entry of a driver list. Field
 * 3, the driver file path, is the text a grid shows for this object.
 */
using System;
using System.Runtime.InteropServices;
namespace SelbeRix.Common.Printer
{
    public sealed class DriverInfo2 : SafeDriverInfo
    {
        public DriverInfo2(SafeHandle PrinterHandle)
            : base(PrinterHandle, 2)
        {
        }
        public DriverInfo2(IntPtr MemoryHandle)
            : base(MemoryHandle, 2)
        {
        }
        override public string ToString()
        {
            return GetStringField(3);
        }
    }
}
