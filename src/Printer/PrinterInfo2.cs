/*
 * Level-2 printer information, the full set. The driver name, by which the driver lists are
 * looked up, serves as the object's text.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;
namespace SelbeRix.Common.Printer
{
    public sealed class PrinterInfo2 : SafePrinterInfo
    {
        internal PrinterInfo2(SafeHandle PrinterHandle) : base(PrinterHandle, 2) { }

        override public string ToString()
        {
            return DriverName;
        }

        [Description("The name of the printer driver.")]
        public string DriverName { get { return GetStringField(4); } }
    }
}
