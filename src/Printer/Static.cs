/*
 * The spooler calls (winspool.drv) that the printer classes make, and the kernel wait on a printer
 * change notification. PrinterDefaults asks OpenPrinter for full access or for use only, and
 * PrinterControl is the command that SetPrinter sends with or without a structure.
 */
using System;
using System.Runtime.InteropServices;
namespace SelbeRix.Common.Printer
{
    /// <summary>
    /// Declarations only: each call hands back the raw result, and those marked SetLastError keep
    /// the error code for Marshal.GetLastWin32Error.
    /// </summary>
    internal static class Static
    {
        /// <summary>
        /// The W entry points with CharSet.Unicode match the UTF-16 strings that SafeInfo reads
        /// with PtrToStringUni.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, ref PrinterDefaults pDefault);

        [DllImport("winspool.drv", SetLastError = true)]
        internal static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// When the buffer is too small, pcbNeeded reports the bytes the level needs. That is the
        /// size AllocMem allocates as BytesNeeded before a second call.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "GetPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool GetPrinter(IntPtr hPrinter, int Level, IntPtr pPrinter, int cbBuf, out int pcbNeeded);

        [DllImport("winspool.drv", EntryPoint = "SetPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool SetPrinter(IntPtr hPrinter, int Level, IntPtr pPrinter, PrinterControl Command);

        /// <summary>
        /// pEnvironment is a pointer so that IntPtr.Zero can select the current environment.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "GetPrinterDriverW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool GetPrinterDriver(IntPtr hPrinter, IntPtr pEnvironment, int Level, IntPtr pDriverInfo, int cbBuf, out int pcbNeeded);

        /// <summary>
        /// The pcReturned entries lie back to back at the start of the buffer, and the DriverInfo
        /// pointer constructors wrap one entry each without freeing it.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "EnumPrinterDriversW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool EnumPrinterDrivers(string pName, string pEnvironment, int Level, IntPtr pDriverInfo, int cbBuf, out int pcbNeeded, out int pcReturned);

        [DllImport("winspool.drv", SetLastError = true)]
        internal static extern IntPtr FindFirstPrinterChangeNotification(IntPtr hPrinter, int fdwFilter, int fdwOptions, IntPtr pPrinterNotifyOptions);

        /// <summary>
        /// The SafeHandle parameter keeps the notification handle from being released during the
        /// call.
        /// </summary>
        [DllImport("winspool.drv", SetLastError = true)]
        internal static extern bool FindNextPrinterChangeNotification(SafeHandle hChange, out int pdwChange, IntPtr pPrinterNotifyOptions, out IntPtr ppPrinterNotifyInfo);

        [DllImport("winspool.drv", SetLastError = true)]
        internal static extern bool FindClosePrinterChangeNotification(IntPtr hChange);

        /// <summary>
        /// Frees only an info buffer that FindNextPrinterChangeNotification returned.
        /// </summary>
        [DllImport("winspool.drv")]
        internal static extern bool FreePrinterNotifyInfo(IntPtr pPrinterNotifyInfo);

        /// <summary>
        /// Takes a SafeHandle so that a SafeWaitPrinterHandle can be waited on directly.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int WaitForSingleObject(SafeHandle hHandle, int dwMilliseconds);
    }

    /// <summary>
    /// The sequential layout is two pointers followed by the access mask, as OpenPrinter reads its
    /// defaults. Zero pointers ask for the printer's own data type and device mode.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PrinterDefaults
    {
        public IntPtr pDatatype;
        public IntPtr pDevMode;
        public int DesiredAccess;

        /// <summary>
        /// True asks for PRINTER_ALL_ACCESS, false for PRINTER_ACCESS_USE.
        /// </summary>
        public PrinterDefaults(bool fullAccess)
        {
            pDatatype = IntPtr.Zero;
            pDevMode = IntPtr.Zero;
            DesiredAccess = fullAccess ? 0x000F000C : 0x00000008;
        }
    }

    internal enum PrinterControl
    {
        Nul = 0,
        Pause = 1,
        Resume = 2,
        Purge = 3
    }
}
