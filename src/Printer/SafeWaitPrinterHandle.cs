/*
 * Watches an open printer through the spooler's change notifications, on a background thread,
 * until Close. A change to the printer raises qSomethingHappened(0, its status), a change to a
 * job (the job id, its document name).
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;
namespace SelbeRix.Common.Printer
{
    /// <summary>
    /// Owns the change-notification handle. Closing it ends Watch, which either sees IsClosed or
    /// gets an ObjectDisposedException.
    /// </summary>
    public sealed class SafeWaitPrinterHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// These sequential structs follow the spooler's notify option and info layouts field by
        /// field, so Marshal can write and read them in place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct NotifyOptions { public int Version, Flags, Count; public IntPtr pTypes; }
        [StructLayout(LayoutKind.Sequential)]
        private struct NotifyOptionsType { public short Type, Reserved0; public int Reserved1, Reserved2, Count; public IntPtr pFields; }
        /// <summary>
        /// For a number field, the spooler's data union puts the value in its first 32 bits, which
        /// this layout reads as cbBuf.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct NotifyData { public int cbBuf; public IntPtr pBuf; }
        [StructLayout(LayoutKind.Sequential)]
        private struct NotifyInfoData { public short Type, Field; public int Reserved, Id; public NotifyData Data; }
        [StructLayout(LayoutKind.Sequential)]
        private struct NotifyInfo { public int Version, Flags, Count; public NotifyInfoData aData; }

        public delegate void SomethingHappened(int jobid, string Msg);
        public event SomethingHappened qSomethingHappened;

        internal SafeWaitPrinterHandle(SafeHandle printer)
            : base(true)
        {
            // PRINTER_CHANGE_PRINTER | PRINTER_CHANGE_JOB, with the printer's status
            // (PRINTER_NOTIFY_FIELD_STATUS) and the jobs' document names (JOB_NOTIFY_FIELD_DOCUMENT).
            int o = Marshal.SizeOf(typeof(NotifyOptions)), t = Marshal.SizeOf(typeof(NotifyOptionsType));
            // One block holds the options, the two type entries and, after them, the two 16-bit
            // field codes (4 bytes), so one FreeHGlobal releases it all.
            IntPtr options = Marshal.AllocHGlobal(o + 2 * t + 4);
            IntPtr fields = options + o + 2 * t;
            Marshal.WriteInt16(fields, 0x12);
            Marshal.WriteInt16(fields, 2, 0x0D);
            // Type 0, the printer, watches the first code, and type 1, the jobs, watches the
            // second. Each lists one field.
            Marshal.StructureToPtr(new NotifyOptionsType { Type = 0, Count = 1, pFields = fields }, options + o, false);
            Marshal.StructureToPtr(new NotifyOptionsType { Type = 1, Count = 1, pFields = fields + 2 }, options + o + t, false);
            // Version 2 and Count 2 point the header at the two type entries just written.
            Marshal.StructureToPtr(new NotifyOptions { Version = 2, Count = 2, pTypes = options + o }, options, false);
            SetHandle(Static.FindFirstPrinterChangeNotification(printer.DangerousGetHandle(), 0xFFFF, 0, options));
            Marshal.FreeHGlobal(options);
            // An invalid handle starts no thread, so no event is ever raised.
            if (!IsInvalid)
                new Thread(Watch) { IsBackground = true }.Start();
        }

        private void Watch()
        {
            // Entry i lies at offset(aData) + i × sizeof(NotifyInfoData). The entry count is read
            // at byte 8, after the Version and Flags ints.
            int offset = Marshal.OffsetOf(typeof(NotifyInfo), "aData").ToInt32(), size = Marshal.SizeOf(typeof(NotifyInfoData));
            try
            {
                while (!IsClosed)
                {
                    int change, ret = Static.WaitForSingleObject(this, 500);
                    IntPtr info;
                    // A 0x102 result loops back, so IsClosed is checked again at least every 500
                    // ms. Any other nonzero result, or a failed FindNext, ends the thread.
                    if (ret == 0x102)
                        continue;
                    if (ret != 0 || !Static.FindNextPrinterChangeNotification(this, out change, IntPtr.Zero, out info))
                        return;
                    // A change can come back with no info buffer, and that round raises nothing.
                    if (info == IntPtr.Zero)
                        continue;
                    try
                    {
                        for (int i = 0; i < Marshal.ReadInt32(info, 8); i++)
                        {
                            NotifyInfoData d = (NotifyInfoData)Marshal.PtrToStructure(info + offset + i * size, typeof(NotifyInfoData));
                            // Copying the event to a local means a handler removed on another
                            // thread cannot leave a null to be called.
                            SomethingHappened handler = qSomethingHappened;
                            if (handler == null)
                                continue;
                            if (d.Type == 0)
                                handler(0, new qPrinterStatus(d.Data.cbBuf).ToString());
                            else
                                handler(d.Id, Marshal.PtrToStringUni(d.Data.pBuf));
                        }
                    }
                    finally
                    {
                        // The info buffer is given back through FreePrinterNotifyInfo even when a
                        // handler throws.
                        Static.FreePrinterNotifyInfo(info);
                    }
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        protected override bool ReleaseHandle()
        {
            return Static.FindClosePrinterChangeNotification(handle);
        }
    }
}
