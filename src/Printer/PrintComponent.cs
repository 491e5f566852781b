/*
 * Opens a printer by name, or the default printer when none is given, into the static handle that
 * the printer classes read, and gives that handle to its caller, for a property grid.
 */
using System.ComponentModel;
using System.Drawing.Printing;
namespace SelbeRix.Common.Printer
{
    public class PrintComponent : Component
    {
        internal static SafePrinterHandle SafePrinterHandle;

        public PrintComponent()
            : this(new PrinterSettings().PrinterName)
        {
        }

        public PrintComponent(string printerName)
        {
            SafePrinterHandle = new SafePrinterHandle(printerName);
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public SafePrinterHandle Printer { get { return SafePrinterHandle; } }
    }
}
