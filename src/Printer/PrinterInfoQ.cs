/*
 * What the spooler structures don't hold: the paper names of the printer that a PrinterInfo5
 * names, as the printing system gives them. The names, comma separated, serve as the text.
 */
using System;
using System.ComponentModel;
using System.Drawing.Printing;
namespace SelbeRix.Common.Printer
{
    public sealed class PrinterInfoQ
    {
        private string[] _paperNames;

        internal PrinterInfoQ(PrinterInfo5 info)
        {
            PrinterSettings settings = new PrinterSettings();
            settings.PrinterName = info.PrinterName;
            PrinterSettings.PaperSizeCollection sizes = settings.PaperSizes;
            _paperNames = new string[sizes.Count];
            for (int i = 0; i < _paperNames.Length; i++)
                _paperNames[i] = sizes[i].PaperName;
        }

        override public string ToString()
        {
            return String.Join(", ", _paperNames);
        }

        [Description("The paper names of the printer.")]
        public string[] sPaperNames { get { return _paperNames; } }
    }
}
