/*
 * Exposes level-8 printer driver details as read-only properties for a property grid. Each getter
 * hands one field index to the base accessors. Strings and integers come back raw, and 64-bit
 * timestamps become short dates or "Unknown".
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
namespace SelbeRix.Common.Printer
{
    public sealed class DriverInfo8 : SafeDriverInfo
    {
        /// <summary>
        /// Level 8 tells the base and RefreshInfo which driver structure to request. The IntPtr
        /// constructor instead passes a raw pointer to the base.
        /// </summary>
        public DriverInfo8(SafeHandle PrinterHandle)
            : base(PrinterHandle, 8)
        {
        }
        public DriverInfo8(IntPtr MemoryHandle)
            : base(MemoryHandle, 8)
        {
        }
        /// <summary>
        /// The provider string is the text a grid shows for this object when collapsed.
        /// </summary>
        override public string ToString()
        {
            return Provider;
        }

        [Description("Specifies the operating system version for which the driver was written. Currently it can be the following. Value Meaning 3 Driver for Windows 2000/XP.")]
        public Int32 Version { get { return GetIntField(0); } }

        [Description("The name of the driver (for example, QMS 810).")]
        public string Name { get { return GetStringField(1); } }

        [Description("The environment for which the driver was written (for example, Windows NT x86, Windows IA64, Windows x64, Windows NT R4000, Windows NT Alpha_AXP, Windows 4.0, or Windows NT PowerPC).")]
        public string Environment { get { return GetStringField(2); } }

        [Description("The file that contains the device driver (for example, C:\\DRIVERS\\Pscript.dll).")]
        public string DriverPath { get { return GetStringField(3); } }

        [Description("The file that contains driver data (for example, C:\\DRIVERS\\Qms810.ppd).")]
        public string DataFile { get { return GetStringField(4); } }

        [Description("Tthe device driver's configuration dynamic-link library (for example, C:\\DRIVERS\\Pscrptui.dll).")]
        public string ConfigFile { get { return GetStringField(5); } }

        [Description("The device driver's help file (for example, C:\\DRIVERS\\Pscrptui.hlp).")]
        public string HelpFile { get { return GetStringField(6); } }

        /// <summary>
        /// Multi-name values such as DependentFiles and PreviousNames are returned exactly as
        /// GetStringField yields them, with no splitting here.
        /// </summary>
        [Description("The files the driver depends on. Each file name is separated by a backslash and a null character (for example, Pscript.dll\\0QMS810.ppd\\0Pscriptui.dll\\0Pscriptui.hlp\\0Pstest.txt\\0\\0).")]
        public string DependentFiles { get { return GetStringField(7); } }

        [Description("A language monitor (for example, 'PJL monitor'). This member can be NULL and should be specified only for printers capable of bidirectional communication.")]
        public string MonitorName { get { return GetStringField(8); } }

        [Description("The default data type of the print job (for example, 'EMF').")]
        public string DefaultDataType { get { return GetStringField(9); } }

        [Description("Any previous printer driver names that are compatible with this driver (for example, OldName1\\0OldName2\\0\\0).")]
        public string PreviousNames { get { return GetStringField(10); } }

        [Description("The date of the driver package, as coded in the driver files.")]
        public string FileTime
        {
            get
            {
                // Zero means no date and gives "Unknown". Any other value is treated as a UTC file
                // time and shown as a short date in the current culture, with no local-time
                // conversion. A negative value throws from FromFileTimeUtc.
                long fileTimeVal = GetLongField(11);
                if (fileTimeVal == 0) return "Unknown";
                else return DateTime.FromFileTimeUtc(fileTimeVal).ToShortDateString();
            }
        }

        /// <summary>
        /// The indices jump from 11 to 14 and then to 16 around the 64-bit members. A new property
        /// must use the index the base accessors expect, not the next number in sequence.
        /// </summary>
        [Description("Version number of the driver. This comes out of the version structure of the driver.")]
        public Int64 Fileversion { get { return GetLongField(14); } }

        [Description("The manufacturer's name.")]
        public string ManufacterName { get { return GetStringField(16); } }

        [Description("The URL for the manufacturer.")]
        public string ManufacterUrl { get { return GetStringField(17); } }

        [Description("The hardware ID for the printer driver.")]
        public string ManufacterHardWareId { get { return GetStringField(18); } }

        [Description("The provider of the printer driver (for example, 'Microsoft Windows 2000').")]
        public string Provider { get { return GetStringField(19); } }

        [Description("The PrintProcessor of the printer driver (for example, '').")]
        public string PrintProcessor { get { return GetStringField(20); } }

        [Description("The VendorSetup of the printer driver (for example, '').")]
        public string VendorSetup { get { return GetStringField(21); } }

        [Description("The ColorProfiles of the printer driver (for example, '').")]
        public string ColorProfiles { get { return GetStringField(22); } }

        [Description("The InfPath of the printer driver (for example, '').")]
        public string InfPath { get { return GetStringField(23); } }

        /// <summary>
        /// The attribute flags are returned as the raw integer.
        /// </summary>
        [Description("")]
        public Int32 PrinterDriverAttributes { get { return GetIntField(24); } }

        [Description("The CoreDriverDependencies of the printer driver (for example, '').")]
        public string ZCoreDriverDependencies { get { return GetStringField(25); } }

        [Description("")]
        public string MinInboxDriverVerDate
        {
            get
            {
                // Uses the same zero check and UTC short-date formatting as FileTime, reading
                // field 26.
                long fileTimeVal = GetLongField(26);
                if (fileTimeVal == 0) return "Unknown";
                else return DateTime.FromFileTimeUtc(fileTimeVal).ToShortDateString();
            }
        }

        [Description("")]
        public string MinInboxDriverVerVersion
        {
            get
            {
                // Field 28, after the date's two, holds the 64-bit version number. Zero gives
                // "Unknown"; any other value is shown as the number.
                long versionVal = GetLongField(28);
                if (versionVal == 0) return "Unknown";
                else return versionVal.ToString();
            }
        }
    }
}
