using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Microsoft.Win32.SafeHandles;

namespace SelbeRix.Common.Printer
{
	/// <summary>
	/// Safe printer handle
	/// </summary>
	public sealed class SafePrinterHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Driver1s.
		/// </summary>
		private SafeDriverInfos _DriverInfo1s;
		/// <summary>
		/// Driver2s.
		/// </summary>
		private SafeDriverInfos _DriverInfo2s;
		/// <summary>
		/// Driver3s.
		/// </summary>
		private SafeDriverInfos _DriverInfo3s;
		/// <summary>
		/// Driver4s.
		/// </summary>
		private SafeDriverInfos _DriverInfo4s;
		/// <summary>
		/// Driver5s.
		/// </summary>
		private SafeDriverInfos _DriverInfo5s;
		/// <summary>
		/// Driver6s.
		/// </summary>
		private SafeDriverInfos _DriverInfo6s;
		/// <summary>
		/// DriverInfo1.
		/// </summary>
		private DriverInfo1 _DriverInfo1;
		/// <summary>
		/// DriverInfo2.
		/// </summary>
		private DriverInfo2 _DriverInfo2;
		/// <summary>
		/// DriverInfo3.
		/// </summary>
		private DriverInfo3 _DriverInfo3;
		/// <summary>
		/// DriverInfo4.
		/// </summary>
		private DriverInfo4 _DriverInfo4;
		/// <summary>
		/// DriverInfo5.
		/// </summary>
		private DriverInfo5 _DriverInfo5;
		/// <summary>
		/// DriverInfo6.
		/// </summary>
		private DriverInfo6 _DriverInfo6;
		/// <summary>
		/// PrinterInfo1.
		/// </summary>
		private PrinterInfo1 _PrinterInfo1;
		/// <summary>
		/// PrinterInfo2.
		/// </summary>
		private PrinterInfo2 _PrinterInfo2;
		/// <summary>
		/// PrinterInfo4.
		/// </summary>
		private PrinterInfo4 _PrinterInfo4;
		/// <summary>
		/// PrinterInfo5.
		/// </summary>
		private PrinterInfo5 _PrinterInfo5;
		/// <summary>
		/// PrinterInfo6.
		/// </summary>
		private PrinterInfo6 _PrinterInfo6;
		/// <summary>
		/// PrinterInfoQ.
		/// </summary>
		private PrinterInfoQ _PrinterInfoQ;
		/// <summary>
		/// Safe Printer Safe HandleWait Printer.
		/// </summary>
		private SafeWaitPrinterHandle _SafeWaitPrinterHandle;
		/// <summary>
		/// Server name.
		/// </summary>
		private string _servername = null;
		/// <summary>
		/// Can Update.
		/// </summary>
		internal bool canUpdate = false;
		/// <summary>
		/// Information.
		/// </summary>
		private string _information = "";
		/// <summary>
		/// Initializes a new instance of the <see cref="SelbeRix.Common.Printer.SafePrinterHandle"/> class.
		/// </summary>
		internal SafePrinterHandle() : base(true)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="SelbeRix.Common.Printer.SafePrinterHandle"/> class.
		/// </summary>
		/// <param name="printername">Printer name.</param>
		internal SafePrinterHandle(String printername) : base(true)
		{
			OpenPrinter(printername);
		}
		/// <summary>
		/// Releases the handle.
		/// </summary>
		/// <returns>True if release handle successfully, otherwise,false.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool ReleaseHandle()
		{
			if (_SafeWaitPrinterHandle != null)
				 _SafeWaitPrinterHandle.Close();       
			if (IsInvalid)       
				return true;       
			if (!Static.ClosePrinter(handle))       
				return false;       
			SetHandle(IntPtr.Zero);       
			return true;
		}
		/// <summary>
		/// Opens the printer.
		/// </summary>
		/// <param name="printername">Printer name.</param>
		/// <returns>True if open printer successfully,otherwise,false.</returns>
		private Boolean OpenPrinter(String printername)
		{
			PrinterDefaults pdef;
			if (_SafeWaitPrinterHandle != null)
			{
				 _SafeWaitPrinterHandle.Close();
				_SafeWaitPrinterHandle.qSomethingHappened -= new SafeWaitPrinterHandle.SomethingHappened(SafeWaitPrinterHandle_qSomethingHappened);
			}
			canUpdate = true;
			pdef = new PrinterDefaults(true);      
			
			if (Static.OpenPrinter(printername, out handle, ref pdef))
			{
					 ResetPrinterInfo();
					 _SafeWaitPrinterHandle=new SafeWaitPrinterHandle(this);
					 _SafeWaitPrinterHandle.qSomethingHappened += new SafeWaitPrinterHandle.SomethingHappened(SafeWaitPrinterHandle_qSomethingHappened);
					 return true;
			}

			pdef = new PrinterDefaults(false);
			canUpdate = false;
			if (!Static.OpenPrinter(printername, out handle, ref pdef))
			{
				ResetPrinterInfo();
				return false;
			}
			ResetPrinterInfo();
			return true;
		}
		/// <summary>
		/// Gets or sets the name of the printer.
		/// </summary>
		/// <value>Printer name.</value>
		[TypeConverter(typeof(PrinterNameConverter))]
		public string PrinterName
		{
			get
			{
				if (IsInvalid)
					return "";
				if (PrinterInfo5==null)
					return "";
				return PrinterInfo5.PrinterName;
			}
			set
			{
				if (value != PrinterName)
				{
					ReleaseHandle();
					OpenPrinter(value);
				}
			}
		}

		/// <summary>
		/// Safe Printer Handle Wait PrinterQ some thing happened.
		/// </summary>
		/// <param name="jobid">Job id.</param>
		/// <param name="Msg">Message.</param>
		private void SafeWaitPrinterHandle_qSomethingHappened(int jobid, string Msg)
		{
			if (jobid == 0)
			{
				_information = "Printer : " + Msg;
				_PrinterInfo1 = new PrinterInfo1(this);
				_PrinterInfo2 = new PrinterInfo2(this);
				_PrinterInfo4 = new PrinterInfo4(this);
				_PrinterInfo5 = new PrinterInfo5(this);
				_PrinterInfo6 = new PrinterInfo6(this);
			}
			else
				_information = "PrintJob : " + jobid.ToString() + " " + Msg;
		}
		/// <summary>
		/// Resets the printer information.
		/// </summary>
		public void ResetPrinterInfo()
		{
			_information="";
			if (!IsInvalid)
			{
				_PrinterInfo5 = new PrinterInfo5(this);
				_PrinterInfo2 = new PrinterInfo2(this);
				_PrinterInfo4 = new PrinterInfo4(this);
				if (_servername != _PrinterInfo4.ServerName)
				{

					_servername = _PrinterInfo4.ServerName;
					_DriverInfo1s = new SafeDriverInfos(_servername, 1);
					_DriverInfo2s = new SafeDriverInfos(_servername, 2);
					_DriverInfo3s = new SafeDriverInfos(_servername, 3);
					_DriverInfo4s = new SafeDriverInfos(_servername, 4);
					_DriverInfo5s = new SafeDriverInfos(_servername, 5);
					_DriverInfo6s = new SafeDriverInfos(_servername, 6);
				}
				if (_DriverInfo1s.Drivers.ContainsKey(_PrinterInfo2.DriverName))
					_DriverInfo1 = (DriverInfo1)_DriverInfo1s.Drivers[_PrinterInfo2.DriverName];
				else
					_DriverInfo1 = new DriverInfo1(this);
				if (_DriverInfo2s.Drivers.ContainsKey(_PrinterInfo2.DriverName))
					_DriverInfo2 = (DriverInfo2)_DriverInfo2s.Drivers[_PrinterInfo2.DriverName];
				else
					_DriverInfo2 = new DriverInfo2(this);
				if (_DriverInfo3s.Drivers.ContainsKey(_PrinterInfo2.DriverName))
					_DriverInfo3 = (DriverInfo3)_DriverInfo3s.Drivers[_PrinterInfo2.DriverName];
				else
					_DriverInfo3 = new DriverInfo3(this);
				if (_DriverInfo4s.Drivers.ContainsKey(_PrinterInfo2.DriverName))
					_DriverInfo4 = (DriverInfo4)_DriverInfo4s.Drivers[_PrinterInfo2.DriverName];
				else
					_DriverInfo4 = new DriverInfo4(this);
				if (_DriverInfo5s.Drivers.ContainsKey(_PrinterInfo2.DriverName))
					_DriverInfo5 = (DriverInfo5)_DriverInfo5s.Drivers[_PrinterInfo2.DriverName];
				else
					_DriverInfo5 = new DriverInfo5(this);
				if (_DriverInfo6s.Drivers.ContainsKey(_PrinterInfo2.DriverName))
					_DriverInfo6 = (DriverInfo6)_DriverInfo6s.Drivers[_PrinterInfo2.DriverName];
				else
					_DriverInfo6 = new DriverInfo6(this);
				_PrinterInfo1 = new PrinterInfo1(this);
				_PrinterInfo6 = new PrinterInfo6(this);
				_PrinterInfoQ = new PrinterInfoQ(_PrinterInfo5);
			}
			else
			{
				canUpdate=false;
				_DriverInfo1 = null;
				_DriverInfo2 = null;
				_DriverInfo3 = null;
				_DriverInfo4 = null;
				_DriverInfo5 = null;
				_DriverInfo6 = null;
				_PrinterInfo1 = null;
				_PrinterInfo2 = null;
				_PrinterInfo4 = null;
				_PrinterInfo5 = null;
				_PrinterInfo6 = null;
				_PrinterInfoQ = null;
			}
		}
		/// <summary>
		/// Gets the name of the port.
		/// </summary>
		/// <value>Port name.</value>
		[Browsable(false)]
		internal string PortName{get{if (IsInvalid)return "";return PrinterInfo5.PortName;}}
		/// <summary>
		/// Gets the information.
		/// </summary>
		/// <value>Information.</value>
		public string Information{get{return _information;}}
		/// <summary>
		/// Gets the printer info1.
		/// </summary>
		/// <value>Printer info1.</value>
		[Category("Printer"),Browsable(true),TypeConverter(typeof(ExpandableObjectConverter))]
		public PrinterInfo1 PrinterInfo1
		{get{return _PrinterInfo1;}}
		/// <summary>
		/// Gets the printer info2.
		/// </summary>
		/// <value>Printer info2.</value>
		[Category("Printer"), Browsable(true),Description("Maximal printer information"),TypeConverter(typeof(ExpandableObjectConverter))]
		public PrinterInfo2 PrinterInfo2
		{get{return _PrinterInfo2;}}
		/// <summary>
		/// Gets the printer info4.
		/// </summary>
		/// <value>Printer info4.</value>
		[Category("Printer"), Browsable(true),Description("Minimal printer information"),TypeConverter(typeof(ExpandableObjectConverter))]
		public PrinterInfo4 PrinterInfo4
		{get{return _PrinterInfo4;}}
		/// <summary>
		/// Gets the printer info5.
		/// </summary>
		/// <value>Printer info5.</value>
		[Category("Printer"), Browsable(true),TypeConverter(typeof(ExpandableObjectConverter))]
		public PrinterInfo5 PrinterInfo5
		{get{return _PrinterInfo5;}}
		/// <summary>
		/// Gets the printer info6.
		/// </summary>
		/// <value>Printer info6.</value>
		[Category("Printer"), Browsable(true),Description("The status value of a printer."),TypeConverter(typeof(ExpandableObjectConverter))]
		public PrinterInfo6 PrinterInfo6
		{get{return _PrinterInfo6;}}
		/// <summary>
		/// Gets the printer infoq.
		/// </summary>
		/// <value>Printer infoq.</value>
		[Category("Printer"), Browsable(true),TypeConverter(typeof(ExpandableObjectConverter))]
		public PrinterInfoQ PrinterInfoQ
		{get{return _PrinterInfoQ;}}
		/// <summary>
		/// Gets the driver info1.
		/// </summary>
		/// <value>Driver info1.</value>
		[Category("Driver"), Browsable(true),TypeConverter(typeof(ExpandableObjectConverter))]
		public DriverInfo1 DriverInfo1
		{get{return _DriverInfo1;}}
		/// <summary>
		/// Gets the driver info2.
		/// </summary>
		/// <value>Driver info2.</value>
		[Category("Driver"), Browsable(true),TypeConverter(typeof(ExpandableObjectConverter))]
		public DriverInfo2 DriverInfo2
		{get{return _DriverInfo2;}}
		/// <summary>
		/// Gets the driver info3.
		/// </summary>
		/// <value>Driver info3.</value>
		[Category("Driver"), Browsable(true),TypeConverter(typeof(ExpandableObjectConverter))]
		public DriverInfo3 DriverInfo3
		{get{return _DriverInfo3;}}
		/// <summary>
		/// Gets the driver info4.
		/// </summary>
		/// <value>Driver info4.</value>
		[Category("Driver"), Browsable(true),TypeConverter(typeof(ExpandableObjectConverter))]
		public DriverInfo4 DriverInfo4
		{get{return _DriverInfo4;}}
		/// <summary>
		/// Gets the driver info5.
		/// </summary>
		/// <value>Driver info5.</value>
		[Category("Driver"), Browsable(true),TypeConverter(typeof(ExpandableObjectConverter))]
		public DriverInfo5 DriverInfo5
		{get{return _DriverInfo5;}}
		/// <summary>
		/// Gets the driver info6.
		/// </summary>
		/// <value>Driver info6.</value>
		[Category("Driver"), Browsable(true),TypeConverter(typeof(ExpandableObjectConverter))]
		public DriverInfo6 DriverInfo6
		{get{return _DriverInfo6;}}
		/// <summary>
		/// Gets a value indicating if this instance can update.
		/// </summary>
		/// <value>If can update.</value>
		public bool CanUpdate{get{return canUpdate;}}
	}
}
