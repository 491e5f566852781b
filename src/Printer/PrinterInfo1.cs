/*
 * Level-1 printer information: flags, description, name and comment. The description serves as
 * the object's text.
 */
using System.Runtime.InteropServices;
namespace SelbeRix.Common.Printer
{
    public sealed class PrinterInfo1 : SafePrinterInfo
    {
        internal PrinterInfo1(SafeHandle PrinterHandle) : base(PrinterHandle, 1) { }

        override public string ToString()
        {
            return GetStringField(1);
        }
    }
}
