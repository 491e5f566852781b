/*
 * Level-4 printer driver details, from a printer handle or from an entry of a driver list. Field
 * 3, the driver file path, is the text a grid shows for this object.
 */
using System;
using System.Runtime.InteropServices;
namespace SelbeRix.Common.Printer
{
    public sealed class DriverInfo4 : SafeDriverInfo
    {
        public DriverInfo4(SafeHandle PrinterHandle)
            : base(PrinterHandle, 4)
        {
        }
        public DriverInfo4(IntPtr MemoryHandle)
            : base(MemoryHandle, 4)
        {
        }
        override public string ToString()
        {
            return GetStringField(3);
        }
    }
}
