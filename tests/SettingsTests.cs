/*
 * Tests the Settings XML reader and writer and the Language loader, using files in the startup
 * folder and restoring Settings.xml afterwards. The assembly attribute puts every test class into
 * one collection, so no tests run in parallel; this matters because they share Settings.xml, the
 * CUPS queues and the process-wide current directory.
 */
using System;
using System.IO;
using SelbeRix.Common;
using SelbeRix.Common.Languages;
using Xunit;

[assembly: CollectionBehavior(CollectionBehavior.CollectionPerAssembly)]

public class SettingsTests
{
    static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

    [Fact]
    public void ReadsAndSavesNodesOfTheStartupSettingsFile()
    {
        string path = Path.Combine(Dir, "Settings.xml"), saved = File.ReadAllText(path);
        try
        {
            // A missing node name throws a plain Exception on both read and write, checked below.
            Assert.Contains("Initial Catalog=Archives", new Settings().GetNodeValue("DATA_BASE"));
            Assert.True(new Settings().SetNodeValue("DATA_BASE", "changed"));
            Assert.Equal("changed", new Settings().GetNodeValue("DATA_BASE"));
            Assert.Throws<Exception>(() => new Settings().GetNodeValue("MISSING"));
            Assert.Throws<Exception>(() => new Settings().SetNodeValue("MISSING", "x"));
        }
        finally
        {
            File.WriteAllText(path, saved);
        }
    }

    [Fact]
    public void IdNodesAreReadAndSetAndTheUtf8ConstructorReadsAnyPath()
    {
        string path = Path.Combine(Dir, "Printers.xml"), settingsPath = Path.Combine(Dir, "Settings.xml"), saved = File.ReadAllText(settingsPath);
        File.WriteAllText(path, "<root><Printer ID='1'><Name>Office</Name></Printer><Printer ID='2'><Name>打印机</Name></Printer></root>");
        // Moves the current directory away from the startup folder; the one-argument constructor
        // must still find Printers.xml there.
        Environment.CurrentDirectory = Path.GetTempPath();
        try
        {
            Settings settings = new Settings("Printers.xml");
            Assert.Equal("打印机", settings.GetIdNodeValue("2", "Name", "Printer"));
            // An unknown ID yields an empty string, while a missing child node under a known ID
            // throws.
            Assert.Equal("", settings.GetIdNodeValue("9", "Name", "Printer"));
            Assert.Throws<Exception>(() => settings.GetIdNodeValue("1", "Missing", "Printer"));
            Assert.True(settings.SetIdNodeValue("1", "Name", "Draft", "Printer"));
            Assert.Throws<Exception>(() => settings.SetIdNodeValue("9", "Name", "x", "Printer"));

            // With true, the constructor takes a full path and must keep the non-ASCII name
            // written above.
            Settings reread = new Settings(path, true);
            Assert.Equal("Draft", reread.GetIdNodeValue("1", "Name", "Printer"));
            Assert.Equal("打印机", reread.GetIdNodeValue("2", "Name", "Printer"));
            Assert.True(reread.SetIdNodeValue("2", "Name", "Label", "Printer"));
            Assert.Equal("Label", new Settings(path, true).GetIdNodeValue("2", "Name", "Printer"));
            // The one-argument constructor fails only when reading, while the path constructor
            // throws FileNotFoundException at construction.
            Assert.Throws<Exception>(() => new Settings("NoSuchFile.xml").GetNodeValue("DATA_BASE"));
            Assert.Throws<FileNotFoundException>(() => new Settings(Path.Combine(Dir, "NoSuchFile.xml"), true));
        }
        finally
        {
            // Restores the Settings.xml text read at the start.
            File.WriteAllText(settingsPath, saved);
        }
    }

    [Fact]
    public void ChangeLanguageLoadsAFileFromTheStartupFolder()
    {
        File.WriteAllText(Path.Combine(Dir, "English.xml"), "<root><Login>Log in</Login></root>");
        Language.ChangeLanguage("English.xml");
        // An unknown language file surfaces as FileNotFoundException.
        Assert.Throws<FileNotFoundException>(() => Language.ChangeLanguage("NoSuchLanguage.xml"));
    }
}
