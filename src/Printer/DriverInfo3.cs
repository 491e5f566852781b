/*
 * Level-3 printer driver details, from a printer handle or from an entry of a driver list. Field
 * 3, the driver file path, is the text a grid shows for this object.
 */
using System;
using System.Runtime.InteropServices;
namespace SelbeRix.Common.Printer
{
    public sealed class DriverInfo3 : SafeDriverInfo
    {
        public DriverInfo3(SafeHandle PrinterHandle)
            : base(PrinterHandle, 3)
        {
        }
        public DriverInfo3(IntPtr MemoryHandle)
            : base(MemoryHandle, 3)
        {
        }
        override public string ToString()
        {
            return GetStringField(3);
        }
    }
}
