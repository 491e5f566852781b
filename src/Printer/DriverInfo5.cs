/*
 * Exposes level-5 printer driver details as read-only properties: the name, environment and file
 * paths as strings, then attribute and version counters as integers. Its indices 0 to 8 run in
 * order with no gaps.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
namespace SelbeRix.Common.Printer
{
    public sealed class DriverInfo5 : SafeDriverInfo
    {
        /// <summary>
        /// Level 5 selects the driver structure that the base and RefreshInfo request. The IntPtr
        /// constructor passes a raw pointer to the base instead.
        /// </summary>
        public DriverInfo5(SafeHandle PrinterHandle)
            : base(PrinterHandle, 5)
        {
        }
        public DriverInfo5(IntPtr MemoryHandle)
            : base(MemoryHandle, 5)
        {
        }
        /// <summary>
        /// The driver file path is the text a grid shows for this object.
        /// </summary>
        override public string ToString()
        {
            return DriverPath;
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

        [Description("Driver attributes, like UMPD (User Mode Printer Driver) / KMPD (K???ompany Mode Printer Driver).")]
        public Int32 DriverAttributes { get { return GetIntField(6); } }

        [Description("Version number of the configuration file since restart.")]
        public Int32 ConfigVersion { get { return GetIntField(7); } }

        [Description("Version number of the driver since restart. ")]
        public Int32 DriverVersion { get { return GetIntField(8); } }
    }
}
