/*
 * The PRINTER_ATTRIBUTE_ flags of the printer (its PrinterInfo5) that owns them, named in the
 * object's text.
 */
using System;
namespace SelbeRix.Common.Printer
{
    public sealed class qAttributes
    {
        [Flags]
        private enum Flags
        {
            None = 0, Queued = 0x1, Direct = 0x2, Default = 0x4, Shared = 0x8, Network = 0x10, Hidden = 0x20,
            Local = 0x40, EnableDevq = 0x80, KeepPrintedJobs = 0x100, DoCompleteFirst = 0x200, WorkOffline = 0x400,
            EnableBidi = 0x800, RawOnly = 0x1000, Published = 0x2000, Fax = 0x4000, Ts = 0x8000
        }

        private readonly int _value;

        internal qAttributes(PrinterInfo5 owner, int value)
        {
            _value = value;
        }

        override public string ToString()
        {
            return ((Flags)_value).ToString();
        }
    }
}
