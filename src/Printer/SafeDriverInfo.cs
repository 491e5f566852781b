/*
 * Reads an open printer's driver details into a native buffer in two passes. It tries with the
 * current buffer, and if the call fails but reports bytes still needed, it calls AllocMem and
 * retries. The level-specific subclasses read their fields from that buffer.
 */
using System;
using System.Security.Permissions;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Globalization;
namespace SelbeRix.Common.Printer
{
    public class SafeDriverInfo : SafeInfo
    {
        protected SafeDriverInfo(SafeHandle PrinterHandle, int level)
            : base(PrinterHandle, level)
        {
        }
        internal SafeDriverInfo(IntPtr MemoryHandle, int level)
            : base(MemoryHandle, level)
        {
        }
        [PrintingPermissionAttribute(SecurityAction.Demand, Level = PrintingPermissionLevel.DefaultPrinting)]
        override protected void RefreshInfo()
        {
            bool ret = Static.GetPrinterDriver(PrinterHandle, IntPtr.Zero, Level, handle, Size, out BytesNeeded);

            if ((!ret) && (BytesNeeded > 0))
            {
                AllocMem();
                ret = Static.GetPrinterDriver(PrinterHandle, IntPtr.Zero, Level, handle, Size, out BytesNeeded);
            }
            // The retry passes handle and Size again after AllocMem. For level 8 this message
            // reads "DriverInfo8 Error". A failure that reports zero bytes needed throws as well.
            if (!ret)
                throw new Win32Exception("DriverInfo" + Level.ToString(CultureInfo.InvariantCulture) + " Error");
        }
    }
}
