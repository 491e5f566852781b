/*
 * Gives a property grid the installed printer names as its drop-down list. The list is read from
 * PrinterSettings each time it is requested.
 */
using System.Security.Permissions;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Windows.Forms;
namespace SelbeRix.Common.Printer
{
    public class PrinterNameConverter : TypeConverter
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(PrinterSettings.InstalledPrinters);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
