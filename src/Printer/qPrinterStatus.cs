/*
 * The PRINTER_STATUS_ flags of a printer, named in the object's text; Paused is the first flag.
 */
using System;
namespace SelbeRix.Common.Printer
{
    /// <summary>
    /// Holds a raw status word, such as the one Watch passes in from a printer notification.
    /// </summary>
    public sealed class qPrinterStatus
    {
        [Flags]
        internal enum Flags
        {
            /// <summary>
            /// Ready is zero, so a status with no bits set prints as Ready.
            /// </summary>
            Ready = 0, Paused = 0x1, Error = 0x2, PendingDeletion = 0x4, PaperJam = 0x8, PaperOut = 0x10,
            ManualFeed = 0x20, PaperProblem = 0x40, Offline = 0x80, IoActive = 0x100, Busy = 0x200, Printing = 0x400,
            OutputBinFull = 0x800, NotAvailable = 0x1000, Waiting = 0x2000, Processing = 0x4000, Initializing = 0x8000,
            WarmingUp = 0x10000, TonerLow = 0x20000, NoToner = 0x40000, PagePunt = 0x80000, UserIntervention = 0x100000,
            OutOfMemory = 0x200000, DoorOpen = 0x400000, ServerUnknown = 0x800000, PowerSave = 0x1000000
        }

        private readonly int _value;

        internal qPrinterStatus(int value)
        {
            _value = value;
        }

        /// <summary>
        /// True whenever bit 0x1 is set, whatever other bits come with it.
        /// </summary>
        public bool Paused { get { return (_value & (int)Flags.Paused) != 0; } }

        override public string ToString()
        {
            // Named bits are joined with commas, so 0x81 gives "Paused, Offline". A value with any
            // bit not named here prints as its decimal number.
            return ((Flags)_value).ToString();
        }
    }
}
