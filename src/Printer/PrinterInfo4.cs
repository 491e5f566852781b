/*
 * Exposes level-4 printer information, the printer and server names, as two read-only grid
 * properties. The server name serves as the object's text.
 */
using System.Runtime.InteropServices;
using System.Drawing.Printing;
using System.ComponentModel;
namespace SelbeRix.Common.Printer
{
    public sealed class PrinterInfo4 : SafePrinterInfo
    {
        internal PrinterInfo4(SafeHandle PrinterHandle) : base(PrinterHandle, 4) { }

        override public string ToString()
        {
            return ServerName;
        }

        [Description("The name of the printer (local or remote).")]
        [DisplayName("Printer Name")]
        public string PrinterName4 { get {return GetStringField(0); } }

        [Description("The name of the server.")]
        [DisplayName("Server Name")]
        public string ServerName { get {return GetStringField(1); } }
    }
    
}
