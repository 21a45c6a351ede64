/*
 * Decodes a SecureString into clear text on demand, either as bytes in the chosen encoding or as a
 * UTF-16 string. The byte form is built once through unmanaged buffers and cached, so every later
 * call returns the same array instance. Dispose overwrites that shared array with zeros and drops
 * the reference, which also clears the data for any caller still holding it. The string form is
 * not cached.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Belviren.Tools
{
    /// <summary>
    /// Provides methods for converting a <see cref="SecureString"/> to a different format.
    /// </summary>
    public sealed class SecureStringWrapper : IDisposable
    {
        private readonly Encoding encoding;
        private readonly SecureString secureString;
        /// <summary>
        /// Filled lazily by ToUnsecureByteArray and shared with callers; it is null before the
        /// first conversion and again after DisposeCore.
        /// </summary>
        private byte[] unsecureByteArray;
        /// <summary>
        /// Set by the first Dispose so that later calls skip DisposeCore.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureStringWrapper"/> class using UTF8 encoding.
        /// </summary>
        /// <param name="secureString">The <see cref="SecureString"/> to convert.</param>
        public SecureStringWrapper(SecureString secureString)
            : this(secureString, Encoding.UTF8)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureStringWrapper"/> class using the specified encoding.
        /// </summary>
        /// <param name="secureString">The <see cref="SecureString"/> to convert.</param>
        /// <param name="encoding">The encoding to use when converting.</param>
        public SecureStringWrapper(SecureString secureString, Encoding encoding)
        {
            if(secureString is null)
            {
                throw new ArgumentNullException("Can not initialize a SecureStringWrapper without a SecureString.");
            }
            // A null encoding falls back to UTF-8, the same default the one-argument constructor
            // passes.
            this.encoding = encoding ?? Encoding.UTF8;
            this.secureString = secureString;
        }

        /// <summary>
        /// Converts a <see cref="SecureString"/> into an unsecured byte array.
        /// </summary>
        /// <returns>A clear text byte array.</returns>
        /// <remarks>The caller is responsible for disposing the <see cref="SecureStringWrapper"/> instance.</remarks>
        public byte[] ToUnsecureByteArray()
        {
            if(this.unsecureByteArray != null)
            {
                return this.unsecureByteArray;
            }

            IntPtr pointer = IntPtr.Zero;
            IntPtr arrayPointer = IntPtr.Zero;

            try
            {
                // Sizes the scratch buffer for the worst case: with UTF-8, 4 characters give
                // GetMaxByteCount(4) = 15 bytes, while "abcd" actually encodes to 4, which
                // GetBytes returns as len.
                var maxLength = this.encoding.GetMaxByteCount(this.secureString.Length);
                pointer = Marshal.AllocHGlobal(maxLength);
                // The BSTR holds the characters as UTF-16, which is the char* input GetBytes
                // reads.
                arrayPointer = Marshal.SecureStringToBSTR(this.secureString);

                unsafe
                {
                    var strPointer = (char*)arrayPointer.ToPointer();
                    var ptr = (byte*)pointer.ToPointer();
                    var len = this.encoding.GetBytes(strPointer, this.secureString.Length, ptr, maxLength);
                    this.unsecureByteArray = new byte[len];
                    // Copies only the len bytes written, not the whole maxLength buffer.
                    for(int i = 0; i < len; ++i)
                    {
                        this.unsecureByteArray[i] = *ptr;
                        ptr++;
                    }
                }

                return this.unsecureByteArray;
            }
            finally
            {
                // Each pointer is freed only if its allocation happened, so a failure between the
                // two allocations still releases the first.
                if(pointer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pointer);
                }
                if(arrayPointer != IntPtr.Zero)
                {
                    // ZeroFreeBSTR clears the decoded characters before releasing them.
                    Marshal.ZeroFreeBSTR(arrayPointer);
                }
            }
        }

        /// <summary>
        /// Converts a <see cref="SecureString"/> into an unsecured string.
        /// </summary>
        /// <returns>A clear text string.</returns>
        /// <remarks>The caller is responsible for disposing the <see cref="SecureStringWrapper"/> instance.</remarks>
        public string ToUnsecureString()
        {
            if(this.secureString == null)
            {
                return null;
            }

            var ptr = IntPtr.Zero;

            try
            {
                // The unmanaged copy lives only until the finally block zeroes and frees it; the
                // returned string is a separate managed copy.
                ptr = Marshal.SecureStringToGlobalAllocUnicode(this.secureString);
                return Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            if(!this.disposedValue)
            {
                this.DisposeCore();
                this.disposedValue = true;
            }
            GC.SuppressFinalize(this);
        }

        private void DisposeCore()
        {
            if(this.unsecureByteArray is null)
            {
                return;
            }

            // Zeroes in place so every reference handed out by ToUnsecureByteArray sees the
            // cleared data.
            for(int i = 0; i < this.unsecureByteArray.Length; ++i)
            {
                this.unsecureByteArray[i] = 0;
            }
            this.unsecureByteArray = null;
        }

        /// <summary>
        /// Destroy the current instance of the class.
        /// </summary>
        ~SecureStringWrapper() => this.Dispose();
    }
}
