/*
 * Converts between managed strings and raw native string pointers. The static ToNativeString
 * methods build an instance whose constructor copies the string into HGlobal memory (ANSI for the
 * one-argument constructor, UTF-16 for the two-argument one) and return a typed pointer to that
 * buffer. The ToString overloads copy a null-terminated native string back into a managed string.
 */
using System;
using System.Runtime.InteropServices;

namespace Solletix.Native.Helpers
{
    internal class StringConverter : IDisposable
    {
        /// <summary>
        /// Holds the HGlobal buffer address from the constructor, or IntPtr.Zero after freeing.
        /// </summary>
        private IntPtr unmanagedStringPointer;

        #region constructors

        private StringConverter(string managedString, bool unicode)
        {
            this.unmanagedStringPointer = Marshal.StringToHGlobalUni(managedString);
        }

        private StringConverter(string managedString)
        {
            this.unmanagedStringPointer = Marshal.StringToHGlobalAnsi(managedString);
        }

        #endregion
        #region converters

        public static unsafe sbyte* ToNativeString(string managedString)
        {
            return new StringConverter(managedString).ToNativeString();
        }

        /// <summary>
        /// Reinterprets the buffer address as single-byte characters without copying.
        /// </summary>
        private unsafe sbyte* ToNativeString()
        {
            return (sbyte*)this.unmanagedStringPointer.ToPointer();
        }

        public static unsafe char* ToNativeStringUni(string managedString)
        {
            return new StringConverter(managedString, true).ToNativeStringUni();
        }

        private unsafe char* ToNativeStringUni()
        {
            return (char*)this.unmanagedStringPointer.ToPointer();
        }

        /// <summary>
        /// Reads UTF-16 code units up to the first null character.
        /// </summary>
        public static unsafe string ToString(char* nativeString)
        {
            return Marshal.PtrToStringUni((IntPtr)nativeString);
        }

        public static unsafe string ToString(sbyte* nativeString)
        {
            return Marshal.PtrToStringAnsi((IntPtr)nativeString);
        }
        
        #endregion
        #region garbage collection

        private void FreeUnmanagedString()
        {
            // A zero pointer means nothing is held, so repeated Dispose calls free nothing twice.
            if (this.unmanagedStringPointer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(this.unmanagedStringPointer);
                this.unmanagedStringPointer = IntPtr.Zero;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.FreeUnmanagedString();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        #endregion
    }
}
