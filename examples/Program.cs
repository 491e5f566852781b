/*
 * Rebuilds the archive database from Archives.sql, adds an account and checks that it can log in,
 * stores two archives and lists them, then opens the default printer, prints its details, and
 * pauses and resumes it.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using SelbeRix.Common;
using SelbeRix.Common.Printer;

// Uses the library as a caller would: the archive database, then the default printer.
class Program
{
    static void Main()
    {
        // A fresh database: off Windows the OleDb stand-in keeps it in Archives.db beside the program.
        File.Delete(Path.Combine(Application.StartupPath, "Archives.db"));
        new DataAccess(new Settings().GetNodeValue("DATA_BASE")).ExecutiveSql(File.ReadAllText(Path.Combine(Application.StartupPath, "Archives.sql")));

        DLA dla = new DLA();
        dla.AddAccout("zhang", "secret");
        // Login returns the matching account rows, so exactly one row means the name and password
        // were accepted.
        Console.WriteLine("Login zhang: " + (dla.Login("zhang", "secret").Tables[0].Rows.Count == 1 ? "ok" : "refused"));
        dla.Archives("财务", "合同", "2024-01-05", "王五", "采购", "一期", "contract.doc", 1);
        dla.Archives("人事", "报告", "2024-03-01", "赵六", "招聘", "二期", "report.doc", 1);
        // Empty strings leave those filters open, and the whole of 2024 covers both archives just
        // stored.
        foreach (DataRow row in dla.QueryArchives("", "", "2024-01-01", "2024-12-31", "", "", "").Tables[0].Rows)
            Console.WriteLine("Archive " + string.Join(" | ", row.ItemArray));

        SafePrinterHandle printer = new PrintComponent().Printer;
        Console.WriteLine("Printer: " + printer.PrinterName);
        Console.WriteLine("Port: " + printer.PrinterInfo5.PortName);
        Console.WriteLine("Status: " + printer.PrinterInfo6.Status);
        Console.WriteLine("Driver: " + printer.PrinterInfo2.DriverName);
        Console.WriteLine("Papers: " + printer.PrinterInfoQ);
        // Status is read again after each of these calls.
        printer.PrinterInfo6.PausePrinter();
        Console.WriteLine("Status after pause: " + printer.PrinterInfo6.Status);
        printer.PrinterInfo6.ResumePrinter();
        Console.WriteLine("Status after resume: " + printer.PrinterInfo6.Status);
    }
}
