/*
 * A native buffer that the spooler fills with a structure at a given level, and the base of the
 * printer and driver readers. Built on a printer handle, it reads the structure at once through
 * RefreshInfo. Built on a pointer, it wraps an entry of another buffer and frees nothing. Field i
 * lies at i x IntPtrSize: strings are pointers, numbers sit at the start of their slot.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
namespace SelbeRix.Common.Printer
{
    public abstract class SafeInfo : SafeHandleZeroOrMinusOneIsInvalid
    {
        protected readonly int Level;
        protected int Size;
        protected int BytesNeeded;
        protected readonly SafeHandle PrinterSafeHandle;
        private bool _allocated;

        protected SafeInfo(SafeHandle PrinterHandle, int level)
            : base(true)
        {
            this.Level = level;
            this.PrinterSafeHandle = PrinterHandle;
            RefreshInfo();
        }

        protected SafeInfo(IntPtr MemoryHandle, int level)
            : base(true)
        {
            this.Level = level;
            SetHandle(MemoryHandle);
        }

        protected IntPtr PrinterHandle { get { return PrinterSafeHandle.DangerousGetHandle(); } }

        protected int IntPtrSize { get { return IntPtr.Size; } }

        protected abstract void RefreshInfo();

        /// <summary>
        /// Writes the buffer back to the spooler; a reader that cannot write does nothing.
        /// </summary>
        protected virtual bool Update()
        {
            return false;
        }

        /// <summary>
        /// Replaces the buffer by one of BytesNeeded bytes.
        /// </summary>
        protected void AllocMem()
        {
            if (_allocated)
                Marshal.FreeHGlobal(handle);
            SetHandle(Marshal.AllocHGlobal(BytesNeeded));
            _allocated = true;
            Size = BytesNeeded;
        }

        protected override bool ReleaseHandle()
        {
            if (_allocated)
                Marshal.FreeHGlobal(handle);
            _allocated = false;
            return true;
        }

        protected string GetStringField(int i)
        {
            IntPtr p = Marshal.ReadIntPtr(handle, i * IntPtrSize);
            return p == IntPtr.Zero ? "" : Marshal.PtrToStringUni(p);
        }

        protected int GetIntField(int i)
        {
            return Marshal.ReadInt32(handle, i * IntPtrSize);
        }

        protected long GetLongField(int i)
        {
            return Marshal.ReadInt64(handle, i * IntPtrSize);
        }

        /// <summary>
        /// Points field i at the new string while Update writes the buffer back. A write that
        /// fails leaves the old string in place.
        /// </summary>
        protected void SetStringField(int i, string value)
        {
            IntPtr old = Marshal.ReadIntPtr(handle, i * IntPtrSize);
            IntPtr str = Marshal.StringToHGlobalUni(value);
            bool ok = false;
            try
            {
                Marshal.WriteIntPtr(handle, i * IntPtrSize, str);
                ok = Update();
            }
            finally
            {
                if (!ok)
                    Marshal.WriteIntPtr(handle, i * IntPtrSize, old);
                Marshal.FreeHGlobal(str);
            }
        }
    }
}
