/*
 * Tests the printer library against live CUPS queues, using the CUPS command-line tools through
 * Run to set up state and to check what the library changed. Each test opens a SafePrinterHandle
 * through PrintComponent and reads or changes the printer and driver info objects that hang off
 * it. xUnit builds a new instance for each test and disposes it afterwards, so Dispose re-enables
 * Office and cancels its jobs before the next test sees the queue.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using SelbeRix.Common.Printer;
using Xunit;

// Runs against the CUPS queues that .ci/run adds: Office (the default) and Draft, of another driver.
public class PrinterTests : IDisposable
{
    /// <summary>
    /// Starts the tool without a shell and returns its standard output followed by its standard
    /// error as one string, so assertions can match text from either; an empty result means the
    /// tool printed nothing.
    /// </summary>
    static string Run(string command, string arguments)
    {
        using (Process p = Process.Start(new ProcessStartInfo(command, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
        {
            string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }

    /// <summary>
    /// Polls up to 100 times, 100 ms apart (about ten seconds), then asserts the condition once
    /// more, so a change that never arrives fails the test.
    /// </summary>
    static void WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++)
            Thread.Sleep(100);
        Assert.True(condition());
    }

    /// <summary>
    /// Undoes the pause and the queued jobs that tests leave behind on Office, so the next test
    /// starts from a ready, empty queue.
    /// </summary>
    public void Dispose()
    {
        Run("cupsenable", "Office");
        Run("cancel", "-a Office");
    }

    [Fact]
    public void OpensTheDefaultPrinterAndReadsItsInfos()
    {
        SafePrinterHandle printer = new PrintComponent().Printer;
        Assert.Equal("Office", printer.PrinterName);
        Assert.True(printer.CanUpdate);
        Assert.Equal("Office,Generic PostScript Printer,", printer.PrinterInfo1.ToString());
        Assert.Equal("Generic PostScript Printer", printer.PrinterInfo2.DriverName);
        Assert.Equal("Office", printer.PrinterInfo4.PrinterName4);
        // A local queue reports an empty server name.
        Assert.Equal("", printer.PrinterInfo4.ServerName);
        Assert.Equal("file:///dev/null", printer.PrinterInfo5.ToString());
        Assert.Equal("Default, Shared, Local", printer.PrinterInfo5.Attributes.ToString());
        Assert.Equal("Ready", printer.PrinterInfo6.ToString());
        Assert.False(printer.PrinterInfo6.IsPauzed);
        Assert.Contains("A4", printer.PrinterInfoQ.sPaperNames);
        Assert.Contains("US Letter", printer.PrinterInfoQ.ToString());

        // A handle opened after the queue is disabled must report the paused state.
        Run("cupsdisable", "Office");
        printer = new PrintComponent("Office").Printer;
        Assert.True(printer.PrinterInfo6.IsPauzed);
        Assert.Equal("Paused", printer.PrinterInfo6.Status.ToString());
    }

    [Fact]
    public void ReadsDriverDetailsThroughTheHandle()
    {
        SafePrinterHandle printer = new PrintComponent("Office").Printer;
        Assert.Equal("Generic PostScript Printer", printer.DriverInfo1.ToString());
        Assert.Equal("/etc/cups/ppd/Office.ppd", printer.DriverInfo2.ToString());
        Assert.Equal("/etc/cups/ppd/Office.ppd", printer.DriverInfo3.ToString());
        Assert.Equal("/etc/cups/ppd/Office.ppd", printer.DriverInfo4.ToString());
        Assert.Equal(3, printer.DriverInfo5.Version);
        Assert.Equal("Generic PostScript Printer", printer.DriverInfo5.Name);
        Assert.Equal(printer.DriverInfo5.DriverPath, printer.DriverInfo5.DataFile);
        Assert.Equal("Generic PostScript Printer", printer.DriverInfo6.Name);
        Assert.Equal("Generic", printer.DriverInfo6.ManufacterName);
        Assert.Equal("CUPS", printer.DriverInfo6.ToString());
        Assert.NotEqual("Unknown", printer.DriverInfo6.FileTime);

        DriverInfo8 info8 = new DriverInfo8(printer);
        Assert.Equal("/etc/cups/ppd/Office.ppd", info8.DriverPath);
        Assert.Equal("Generic", info8.ManufacterName);
        Assert.Equal("CUPS", info8.ToString());
        Assert.Equal("Unknown", info8.MinInboxDriverVerDate);

        // Packs three parts into 16-bit fields of one 64-bit value: the first shifted 48 bits, the
        // second 16 bits, and the last in the low bits.
        long version = (10L << 48) | (19041L << 16) | 1;
        IntPtr buffer = Marshal.AllocHGlobal(30 * IntPtr.Size);
        try
        {
            // Only this slot, 28 pointer sizes into the buffer, is written; the test expects
            // MinInboxDriverVerVersion to give back the raw 64-bit value as decimal text.
            Marshal.WriteInt64(buffer, 28 * IntPtr.Size, version);
            Assert.Equal(version.ToString(), new DriverInfo8(buffer).MinInboxDriverVerVersion);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }

    [Fact]
    public void SwitchesPrintersByNameAndListsPrintersAndPapers()
    {
        string[] names = new PrinterNameConverter().GetStandardValues(null).Cast<string>().ToArray();
        Assert.Contains("Office", names);
        Assert.Contains("Draft", names);

        SafePrinterHandle printer = new PrintComponent("Office").Printer;
        printer.PrinterName = "Draft";
        Assert.Equal("Draft", printer.PrinterInfo4.PrinterName4);
        Assert.Equal("Draft", printer.PrinterName);
        Assert.Equal("Generic PCL Laser Printer", printer.DriverInfo6.Name);
        Assert.Contains("A4", new PaperSizeConverter().GetStandardValues(null).Cast<string>());

        // An unknown name leaves the handle invalid, with an empty name and no PrinterInfo5.
        printer.PrinterName = "NoSuchPrinter";
        Assert.True(printer.IsInvalid);
        Assert.Equal("", printer.PrinterName);
        Assert.Null(printer.PrinterInfo5);
    }

    [Fact]
    public void PausesResumesAndPurgesThePrinter()
    {
        PrinterInfo6 info = new PrintComponent("Office").Printer.PrinterInfo6;
        Assert.True(info.PausePrinter());
        Assert.True(info.IsPauzed);
        Assert.Contains("disabled", Run("lpstat", "-p Office"));
        Run("lp", "-d Office /etc/hostname");
        Assert.Contains("Office-", Run("lpstat", "-o Office"));

        // PurgePrinter drops the queued job, so lpstat lists nothing for Office.
        Assert.True(info.PurgePrinter());
        Assert.Equal("", Run("lpstat", "-o Office"));
        // Setting IsPauzed re-enables the queue, which lpstat then shows as idle.
        info.IsPauzed = false;
        Assert.False(info.IsPauzed);
        Assert.Contains("idle", Run("lpstat", "-p Office"));
        info.IsPauzed = true;
        Assert.Equal("Paused", info.Status.ToString());
        Assert.True(info.ResumePrinter());
        Assert.Equal("Ready", info.ToString());
    }

    [Fact]
    public void RenamesThePrinterUnlessTheNameIsInstalled()
    {
        SafePrinterHandle printer = new PrintComponent("Draft").Printer;
        try
        {
            // Renaming to a name that is already installed is refused, and the handle keeps Draft.
            printer.PrinterInfo5.PrinterName = "Office";
            Assert.Equal("Draft", printer.PrinterName);

            printer.PrinterInfo5.PrinterName = "Draft2";
            Assert.Equal("Draft2", printer.PrinterName);
            Assert.Contains("printer Draft2", Run("lpstat", "-p"));
            Assert.DoesNotContain("printer Draft ", Run("lpstat", "-p"));
        }
        finally
        {
            // Puts the original name back even when an assertion failed, so later tests still find
            // the Draft queue.
            printer.PrinterInfo5.PrinterName = "Draft";
        }
        Assert.Contains("printer Draft ", Run("lpstat", "-p"));
    }

    [Fact]
    public void ReportsChangesMadeOutsideTheLibrary()
    {
        SafePrinterHandle printer = new PrintComponent("Office").Printer;
        Run("cupsdisable", "Office");
        WaitFor(() => printer.Information == "Printer : Paused");
        WaitFor(() => printer.PrinterInfo6.IsPauzed);

        // lp answers with a request id of the form "Office-7 (1 file(s))"; the text after the
        // first dash, up to the space, is the job number, here 7.
        string id = Run("lp", "-d Office -t Report /etc/hostname").Split('-')[1].Split(' ')[0];
        // Information reports the job number followed by the title passed with -t.
        WaitFor(() => printer.Information == "PrintJob : " + id + " Report");
    }
}
