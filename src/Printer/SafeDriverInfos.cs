/*
 * Enumerates the printer drivers of one server at one information level into an unmanaged buffer
 * held by the SafeInfo base, and exposes the records as SafeDriverInfo objects. The constructor
 * fills the buffer at once through RefreshInfo. Drivers builds a name-keyed dictionary on first
 * access and caches it until the next refresh, while nDrivers builds a fresh array each time.
 */
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
namespace SelbeRix.Common.Printer
{
	/// <summary>
	/// 安全驱动程序信息集合
	/// </summary>
	public class SafeDriverInfos : SafeInfo
	{
		/// <summary>
		/// 服务器名称
		/// </summary>
		private string _servername;
		/// <summary>
		/// 哈希集合
		/// </summary>
		private System.Collections.Generic.Dictionary<string, SafeDriverInfo> _collection;
		/// <summary>
		/// 记录集数
		/// </summary>
		private int recordcount;
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="ServerName">服务器名称</param>
		/// <param name="level">级别</param>
		internal SafeDriverInfos(string ServerName,int level) : base(IntPtr.Zero,level)
		{
			this._servername = ServerName;
			this.RefreshInfo();
		}

		/// <summary>
		/// Refreshes the drivers.
		/// </summary>
		[PrintingPermission(SecurityAction.Demand, Level = PrintingPermissionLevel.DefaultPrinting)]
		protected override void RefreshInfo()
		{
			this._collection = null;
			// Success, or a reply that no bytes are needed, ends the refresh; clearing _collection
			// first makes Drivers rebuild from the new buffer.
			bool ok = Static.EnumPrinterDrivers(_servername, null, Level, handle, Size, out BytesNeeded, out recordcount) || BytesNeeded <= 0;
			if (!ok)
			{
				AllocMem();
				// After AllocMem the enumeration is repeated once; a second failure throws
				// Win32Exception naming the level.
				ok = Static.EnumPrinterDrivers(_servername, null, Level, handle, Size, out BytesNeeded, out recordcount);
				if (!ok)
					throw new Win32Exception("DriverInfo" + Level.ToString(System.Globalization.CultureInfo.InvariantCulture) + " Error");
			}
		}

		/// <summary>
		/// Gets the n drivers.
		/// </summary>
		/// <value>n drivers.</value>
		internal SafeDriverInfo[] nDrivers
		{
			get
			{
				SafeDriverInfo[] drivers = new SafeDriverInfo[recordcount];
				IntPtr p = handle;

				// Record i starts at handle plus (i minus 1) times IntPtrSize times a per-level
				// factor: 1 for level 1, 6 for 2, 10 for 3, 11 for 4, 9 for 5, 20 for 6. With
				// IntPtrSize 8 at level 2, the third record starts 96 bytes past handle.
				for (int i = 1; i <= recordcount; i++)
				{
					switch (Level)
					{
						case 1:
							drivers[i - 1] = new DriverInfo1(p);
							p = new IntPtr(handle.ToInt64() + i * base.IntPtrSize);
							break;
						case 2:
							drivers[i - 1] = new DriverInfo2(p);
							p = new IntPtr(handle.ToInt64() + i * base.IntPtrSize * 6);
							break;
						default:
							// nDrivers handles only levels 1 and 2; any other level yields null.
							return null;
					}
				}
				return drivers;
			}
		}

		/// <summary>
		/// Gets the drivers.
		/// </summary>
		/// <value>drivers.</value>
		internal System.Collections.Generic.Dictionary<string, SafeDriverInfo> Drivers
		{
			get
			{
				if (this._collection == null)
				{
					this._collection = new System.Collections.Generic.Dictionary<string, SafeDriverInfo>(recordcount);
					IntPtr p = handle;
					IntPtr p2 = IntPtr.Zero;
					for (int i = 1; i <= recordcount; i++)
					{
						// The name pointer is the first field at level 1 and the second
						// pointer-sized field at other levels; Dictionary.Add throws if two
						// records share a name.
						if (Level == 1)
							p2 = Marshal.ReadIntPtr(p);
						else
							p2 = Marshal.ReadIntPtr(p, base.IntPtrSize);

						switch (Level)
						{
							case 1:
								this._collection.Add(Marshal.PtrToStringUni(p2), new DriverInfo1(p));
								p = new IntPtr(handle.ToInt64() + i * base.IntPtrSize);
								break;
							case 2:
								this._collection.Add(Marshal.PtrToStringUni(p2), new DriverInfo2(p));
								p = new IntPtr(handle.ToInt64() + i * base.IntPtrSize * 6);
								break;
							case 3:
								this._collection.Add(Marshal.PtrToStringUni(p2), new DriverInfo3(p));
								p = new IntPtr(handle.ToInt64() + i * base.IntPtrSize * 10);
								break;
							case 4:
								this._collection.Add(Marshal.PtrToStringUni(p2), new DriverInfo4(p));
								p = new IntPtr(handle.ToInt64() + i * base.IntPtrSize * 11);
								break;
							case 5:
								this._collection.Add(Marshal.PtrToStringUni(p2), new DriverInfo5(p));
								p = new IntPtr(handle.ToInt64() + i * base.IntPtrSize * 9);
								break;
							case 6:
								this._collection.Add(Marshal.PtrToStringUni(p2), new DriverInfo6(p));
								p = new IntPtr(handle.ToInt64() + i * base.IntPtrSize * 20);
								break;
							default:
								// Levels outside 1 to 6 return null.
								return null;
						}
					} 
				}
				return this._collection;
			}
		}
	}
}
