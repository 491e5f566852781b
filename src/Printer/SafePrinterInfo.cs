/*
 * Reads printer information at a given level, using the same grow-and-retry pattern as the driver
 * reader, and sends changes back through SetPrinter. Pause, resume and purge send only a control
 * command, while Update writes the current buffer back. Every successful write is followed by
 * RefreshInfo, so the subclass getters report the state after the change. PrinterInfo5 and
 * PrinterInfo6 give a property grid the port, attributes, timeouts, name and status, and
 * PrinterInfo6 can pause or resume the printer through a boolean.
 */
using System;
using System.Security.Permissions;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
namespace SelbeRix.Common.Printer
{
    public abstract class SafePrinterInfo : SafeInfo
    {
        protected SafePrinterInfo(SafeHandle PrinterHandle, int level)
            : base(PrinterHandle, level)
        {
        }
        [PrintingPermissionAttribute(SecurityAction.Demand, Level = PrintingPermissionLevel.DefaultPrinting)]
        override protected void RefreshInfo()
        {
            bool ret = Static.GetPrinter(PrinterHandle, Level, handle, Size, out BytesNeeded);

            if ((!ret) && (BytesNeeded > 0))
            {
                AllocMem();
                ret = Static.GetPrinter(PrinterHandle, Level, handle, Size, out BytesNeeded);
                // The text combines the runtime type name with the level, so a failure in
                // PrinterInfo6 names that class with 6 appended.
                if ((!ret) && (BytesNeeded > 0))
                    throw new Win32Exception(this.GetType().FullName + Level.ToString(CultureInfo.InvariantCulture) + " Error");
            }
        }

        [PrintingPermissionAttribute(SecurityAction.Demand, Level = PrintingPermissionLevel.AllPrinting)]
        private bool UpdatePrinter(int printerLevel, IntPtr memhandle, PrinterControl pc)
        {
            bool ret;
            if (!PrintComponent.SafePrinterHandle.canUpdate)
            {
                MessageBox.Show("Can not Update");
                return false;
            }
            if (IsInvalid) throw new InvalidOperationException("Invalid memoryhandle");
            if (PrinterSafeHandle.IsInvalid) throw new InvalidOperationException("Printer SafeHandle Invalid");
            ret = Static.SetPrinter(PrinterHandle, printerLevel, memhandle, pc);
            if (!ret) throw new Win32Exception("Printer NOT Updated. Reason:" + Marshal.GetLastWin32Error().ToString(CultureInfo.InvariantCulture));
            // Reloads the buffer so later reads reflect the printer after the command.
            RefreshInfo();
            return ret;
        }
        /// <summary>
        /// Level 0 with a zero buffer writes no structure, so the PrinterControl value alone is the
        /// request.
        /// </summary>
        public bool PausePrinter()
        {
            return UpdatePrinter(0, IntPtr.Zero, PrinterControl.Pause);
        }

        public bool ResumePrinter()
        {
            return UpdatePrinter(0, IntPtr.Zero, PrinterControl.Resume);
        }

        public bool PurgePrinter()
        {
            return UpdatePrinter(0, IntPtr.Zero, PrinterControl.Purge);
        }

        /// <summary>
        /// Writes back whatever the buffer currently holds at this object's level, with no control
        /// command.
        /// </summary>
        protected override bool Update()
        {
            return UpdatePrinter(Level, handle, PrinterControl.Nul);
        }
    }
    public sealed class PrinterInfo5 : SafePrinterInfo
    {
        internal PrinterInfo5(SafeHandle PrinterHandle)
            : base(PrinterHandle, 5)
        {
        }
        override public string ToString()
        {
            return PortName;
        }

        [Description("The name of the printer (local or remote).")]
        [NotifyParentProperty(true)]
        public string PrinterName
        {
            get
            {
                return GetStringField(0);
            }
            set
            {
                // Only a changed name is processed. The new name is written only when it matches
                // none of the installed printers, using an exact, case-sensitive compare, so
                // picking an existing printer's name does nothing.
                if (value != PrinterName)
                {
                    bool valid = false;
                    foreach (string pName in PrinterSettings.InstalledPrinters)
                        if (pName == value)
                            valid = true;
                    if (!valid)
                        SetStringField(0, value);
                }
            }
        }

        [Description("The port(s) used to transmit data to the printer. If a printer is connected to more than one port, the names of each port must be separated by commas (for example, 'LPT1:,LPT2:,LPT3:').")]
        public string PortName
        {
            get
            {
                return GetStringField(1);
            }
        }

        [Description("The printer attributes.")]
        public qAttributes Attributes { get { return new qAttributes(this, GetIntField(2)); } }
        [Description("The maximum time, in milliseconds, allowed to elapse between attempts to select a device.")]
        public Int32 DeviceNotSelectedTimeout { get { return GetIntField(3); } }
        [Description("The maximum time, in milliseconds, allowed to elapse between transmission retries.")]
        public Int32 TransmissionRetryTimeout { get { return GetIntField(4); } }
    }
    public sealed class PrinterInfo6 : SafePrinterInfo
    {
        internal PrinterInfo6(SafeHandle PrinterHandle)
            : base(PrinterHandle, 6)
        {
        }

        override public string ToString()
        {
            return Status.ToString();
        }

        [Description("Printer status.")]
        public qPrinterStatus Status
        {
            get
            {
                // With an empty buffer, the status is ServerUnknown instead of field 0.
                if (this.Size == 0) return new qPrinterStatus((int)qPrinterStatus.Flags.ServerUnknown);
                else return new qPrinterStatus(GetIntField(0));
            }
         }

        [Description("Printer is Pauzed.")]
        [NotifyParentProperty(true)]
        public bool IsPauzed
        {
            get { return this.Status.Paused; }
            // Assigning the current state does nothing. Otherwise the change goes through
            // PausePrinter or ResumePrinter, and so through the canUpdate check and a refresh.
            set { if (value != this.IsPauzed) { if (value) this.PausePrinter(); else this.ResumePrinter(); } }
        }
    }
}
