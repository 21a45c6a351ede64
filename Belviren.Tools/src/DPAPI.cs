/*
 * Wraps the Windows data protection calls CryptProtectData and CryptUnprotectData so that text or
 * bytes can be encrypted and decrypted again. The string overloads turn text and entropy into
 * UTF-8 bytes, call the byte overloads, and convert the result to or from Base64. Each byte
 * overload does the same steps. It copies its inputs into unmanaged blobs with InitBLOB, fills a
 * prompt structure with InitPrompt, and makes one native call with UI forbidden. It then copies
 * the output blob into a managed array and frees every blob in a finally block. Failures come out
 * as nested exceptions whose innermost entry is a Win32Exception carrying the native error code.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Belviren.Tools
{
    /// <summary>
    /// <para>Provides a managed wrapper for the Data Protection API allowing clear
    /// text to be encrypted and decrypted.</para>
    /// </summary>
    /// <see href="http://msdn2.microsoft.com/en-us/library/ms995355.aspx">Windows
    /// Data Protection</see>
    /// <see href="http://support.microsoft.com/default.aspx?kbid=309408">HOW TO: Encrypt
    /// Data by Using the Data Protection API (DPAPI)</see>
    public class DPAPI
    {
        #region external methods
       
        /// <summary>
        /// <para>The CryptProtectData function performs encryption on the provided
        /// data. Typically, the encryption key is derived from the password of current
        /// user, so the information is tied to user logon.</para>
        ///
        /// <para>The only practical recovery of encrypted data when using this function
        /// with strong providers is if the user profile is available. The original
        /// source data should again be readily available for reencryption.</para>
        /// 
        /// <para>This function doesn't support sharing encrypted data between computers
        /// unless you are using a user key logged into a domain, and exporting it with
        /// roaming profiles. A machine key will not work across multiple computers.</para>
        ///
        /// <para>If the computer is lost and a backup of the certificates and encrypted
        /// data is available, it may be possible to reach the encrypted data after extensive
        /// effort. Computer-based private keys are forfeit if the hard drive is removed
        /// from the machine.</para>
        /// </summary>
        /// <param name="DataIn">Pointer to a DATA_BLOB structure that contains the
        /// plain text data to be encrypted</param>
        /// <param name="DataDescr">Pointer to a unicode string used for description</param>
        /// <param name="OptionalEntropy">Pointer to a DATA_BLOB structure that contains an optional
        /// additional entropy</param>
        /// <param name="Reserved">Reserved for future use and must be NULL</param>
        /// <param name="PromptStruct">Pointer to a CRYPTPROTECT_PROMPTSTRUCT structure
        /// that contains information about where and how prompts are to be used. Can
        /// be NULL.</param>
        /// <param name="Flags">Indicates which key is to be used by the encryption function
        /// when encryption is performed on a per-computer basis. Can be NULL.</param>
        /// <param name="DataOut">Pointer to DATA_BLOB structure that receives the encrypted
        /// data.</param>
        /// <returns>true if crypyo opertaion succeded; otherwise false.</returns>
        /// <see href="http://msdn2.microsoft.com/en-us/library/aa380261.aspx">CryptProtectData</see>
        [DllImport("crypt32.dll", SetLastError = true, 
            CharSet = CharSet.Auto)]
        private static extern bool CryptProtectData(ref DataBlob DataIn, 
            String DataDescr, ref DataBlob OptionalEntropy, IntPtr Reserved, 
            ref PromptStruct PromptStruct, int Flags, 
            ref DataBlob DataOut);

        /// <summary>
        /// <para>The CryptUnprotectData function provides a convenient method for
        /// client code to decrypt without calling into encryption service provider
        /// (CSP) modules.</para>
        /// 
        /// <para>As with the CryptProtectData function, this function can specify
        /// a prompt structure that informs the user what the protection is for and
        /// what to expect when the user interface (UI) is displayed.
        ///
        /// <para>If CryptProtectData is called with both local-computer and current-user
        /// protection, you must have the user's logon password to use CryptUnprotectData.
        /// Local-computer and current-user calls to CryptProtectData can be made without
        /// any user interface, which is, in effect, machine-specific security.</para>
        ///
        /// <para>IMPORTANT: Applications written for DPAPI should never derive information
        /// from the LpDataDescr parameter, or from any other similarly optional parameters,
        /// and should never derive information from the clear text.</para></summary>
        /// <param name="DataIn">Pointer to a DATA_BLOB structure that contains the
        /// data to be decrypted.</param>
        /// <param name="DataDescr">Pointer to a unicode string used for description</param>
        /// <param name="OptionalEntropy">Pointer to a DATA_BLOB structure that contains an optional
        /// additional entropy</param>
        /// <param name="Reserved">Reserved for future use and must be NULL</param>
        /// <param name="PromptStruct">Pointer to a CRYPTPROTECT_PROMPTSTRUCT structure
        /// that contains information about where and how prompts are to be used. Can
        /// be NULL.</param>
        /// <param name="Flags">Indicates which key is to be used by the encryption function
        /// when encryption is performed on a per-computer basis. Can be NULL.</param>
        /// <param name="DataOut">Pointer to DATA_BLOB structure that receives the decrypted
        /// data.</param>
        /// <returns>true if crypyo opertaion succeded; otherwise false.</returns>
        /// <see href="http://msdn2.microsoft.com/en-us/library/aa381414.aspx">CryptUnprotectData</see>
        [DllImport("crypt32.dll", SetLastError = true, 
             CharSet = CharSet.Auto)]
        private static extern bool CryptUnprotectData(ref DataBlob DataIn, 
            ref String DataDescr, ref DataBlob OptionalEntropy, IntPtr Reserved, 
            ref PromptStruct PromptStruct, int Flags, 
            ref DataBlob DataOut);

        #endregion

        #region Structs

        /// <summary>
        /// <para>Contains the address and length of a data block. This structure is
        /// used in calls to the CryptProtectData, CryptUnProtectData, CertSetCertificateContextProperty,
        /// and CertGetCertificateContextProperty function.</para>
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct DataBlob
        {
            /// <summary>Specifies the length, in bytes, of the Data member.</summary>
            public int Size;
            /// <summary>Pointer to a buffer that contains the data.</summary>
            public IntPtr Data;
        }

        /// <summary>
        /// <para>Contains information about the prompt to be presented by the encryption
        /// service provider (CSP) when the CryptUnProtectData function is called.</para>
        /// </summary>
        /// <see href="http://msdn2.microsoft.com/en-us/library/aa380264.aspx">CRYPTPROTECT_PROMPTSTRUCT</see>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct PromptStruct
        {
            /// <summary>Size, in bytes, of this structure.</summary>
            public int StructSize;
            /// <summary>Type of prompts. Can be NULL or more prompts.</summary>
            public int PromptFlags;
            /// <summary>The parent window for the prompt.</summary>
            public IntPtr WindowHandle;
            /// <summary>Pointer to a unicode string that is presented as a prompt.</summary>
            public string PromptText;
        }

        #endregion

        #region Enums

        /// <summary>
        /// Indicates. whether the key is user-based or computer-based.
        /// </summary>
        public enum KeyType
        {
            /// <summary>The data that was encrypted using this method can only be decrypted 
            /// using the user key. This prevents other users from decrypting the data. It 
            /// also means that if the user forgets their password, the data will be 
            /// unrecoverable.</summary>
            UserKey = 0x1,
            /// <summary>The data that was encrypted using this method can be decrypted by any 
            /// user on the local machine profile. Use this option when administrative 
            /// applications need to work on the same encrypted data.</summary>
            MachineKey = 0x2
        }

        #endregion

        #region constants

        /// <summary>Prevents any user interface from being displayed.</summary>
        private const int CRYPTPROTECT_UI_FORBIDDEN = 0x1;

        /// <summary>Protects the data for the local machine instead of the current user.</summary>
        private const int CRYPTPROTECT_LOCAL_MACHINE = 0x4;

        /// <summary>
        /// Window handle that InitPrompt copies into every prompt structure as the parent window.
        /// It is static, so every Encrypt and Decrypt call uses the same value.
        /// </summary>
        static IntPtr pPrompt;
        
        /// <summary>Default value of default key type is user key.</summary>
        static KeyType dKeyType = KeyType.UserKey;

        #endregion

        #region public methods

        #region private methods

        /// <summary>
        /// <para>Sets members in a CRYPTPROTECT_PROMPTSTRUCT structure to default
        /// values prior to use in or calls to the CryptProtectData and CryptUnprotectData
        /// functions.</para>
        /// </summary>
        /// <param name="ps">Contains information about the prompt to be presented by the
        /// encryption service provider (CSP) when CryptUnprotectData is called.</param>
        private static void InitPrompt(ref PromptStruct ps)
        {
            // The native call expects the unmanaged byte size of the structure here.
            // Marshal.SizeOf measures the sequential marshaled layout, with the string as a
            // pointer, rather than the managed object.
            ps.StructSize = Marshal.SizeOf(typeof(PromptStruct));
            // No prompt flags and no prompt text. Together with the CRYPTPROTECT_UI_FORBIDDEN flag
            // that both byte overloads pass, the structure asks for no prompt at all.
            ps.PromptFlags = 0;
            ps.WindowHandle = pPrompt;
            ps.PromptText = null;
        }

        /// <summary>
        /// Initializes a BLOB structure from a byte array.
        /// </summary>
        /// <param name="data">A normal .NET data array to be stored in the BLOB.</param>
        /// <param name="blob">The BLOB structure to be initialized.</param>
        /// <exception cref="System.Exception">Thrown when there was an error allocating the unmanaged resources.</exception>
        private static void InitBLOB(byte[] data, ref DataBlob blob)
        {
            // Use empty array for null parameter
            if (data == null)
                data = new byte[0];

            // Allocate memory for the BLOB data
            blob.Data = Marshal.AllocHGlobal(data.Length);

            // Make sure that memory allocation was successful
            if (blob.Data == IntPtr.Zero)
                throw new Exception("Unable to allocate data buffer for BLOB structure.");

            // Specify number of bytes in the BLOB
            blob.Size = data.Length;

            // Copy data from original source to the BLOB structure
            Marshal.Copy(data, 0, blob.Data, data.Length);
        }

        #endregion

        #region implementation

        /// <summary>
        /// Encrypts a string using the default key type.
        /// </summary>
        /// <param name="plainText">The string to be encrypted.</param>
        /// <returns>A Base64 string with the encrypted data.</returns>
        /// <remarks>This method may throw a Win32Exception. 
        /// Common error codes:
        /// -2146893813 : CRYPTPROTECT_UI_FORBIDDEN
        /// -2146893802 : NTE_BAD_LEN
        /// -2146893819 : ERROR_ACCESS_DENIED
        /// </remarks>
        public static string Encrypt(string plainText)
        {
            // Uses the static default key type, which starts as KeyType.UserKey and is not changed
            // anywhere in this class, with empty entropy and description. Output from this
            // overload can be read back with Decrypt(string), which also uses empty entropy.
            return Encrypt(dKeyType, plainText, string.Empty, string.Empty);
        }

        /// <summary>
        /// Encrypts a string.
        /// </summary>
        /// <param name="keyType">Indicates whether the key is user-specific or machine-specific.</param>
        /// <param name="plainText">The string to be encrypted.</param>
        /// <returns>A Base64 string with the encrypted data.</returns>
        /// <remarks>This method may throw a Win32Exception. 
        /// Common error codes:
        /// -2146893813 : CRYPTPROTECT_UI_FORBIDDEN
        /// -2146893802 : NTE_BAD_LEN
        /// -2146893819 : ERROR_ACCESS_DENIED
        /// </remarks>
        public static string Encrypt(KeyType keyType, string plainText)
        {
            // Entropy and description default to empty strings, so the result decrypts with
            // Decrypt(string) or Decrypt(string, out string), both of which also use empty
            // entropy.
            return Encrypt(keyType, plainText, string.Empty, string.Empty);
        }

        /// <summary>
        /// Encrypts a string.
        /// </summary>
        /// <param name="keyType">Indicates whether the key is user-specific or machine-specific.</param>
        /// <param name="plainText">The string to be encrypted.</param>
        /// <param name="entropy">Random noise to make decryption more difficult.</param>
        /// <returns>A Base64 string with the encrypted data.</returns>
        /// <remarks>This method may throw a Win32Exception. 
        /// Common error codes:
        /// -2146893813 : CRYPTPROTECT_UI_FORBIDDEN
        /// -2146893802 : NTE_BAD_LEN
        /// -2146893819 : ERROR_ACCESS_DENIED
        /// </remarks>
        public static string Encrypt(KeyType keyType, string plainText, string entropy)
        {
            // Only the description is defaulted. The same entropy string must later be given to
            // Decrypt(string, string, out string), because unprotecting with different entropy
            // fails.
            return Encrypt(keyType, plainText, entropy, string.Empty);
        }

        /// <summary>
        /// Encrypts a string.
        /// </summary>
        /// <param name="keyType">Indicates whether the key is user-specific or machine-specific.</param>
        /// <param name="plainText">The string to be encrypted.</param>
        /// <param name="entropy">Random noise to make decryption more difficult.</param>
        /// <param name="description">The description of the secret.</param>
        /// <returns>A string containing the encrypted data.</returns>
        /// <remarks>This method may throw a Win32Exception. 
        /// Common error codes:
        /// -2146893813 : CRYPTPROTECT_UI_FORBIDDEN
        /// -2146893802 : NTE_BAD_LEN
        /// -2146893819 : ERROR_ACCESS_DENIED
        /// </remarks>
        public static string Encrypt(KeyType keyType, string plainText, string entropy, string description)
        {
            // Use empty string for null plainText
            if (plainText == null) plainText = string.Empty;
            // A null entropy is treated exactly like an empty one, since both become a zero-length
            // entropy blob further down.
            if (entropy == null) entropy = string.Empty;

            // Text and entropy become UTF-8 bytes, and the encrypted bytes become Base64, which is
            // the form the string Decrypt overloads expect. For example, plain text "abc" reaches
            // the byte overload as the three bytes 0x61 0x62 0x63.
            return Convert.ToBase64String(
                Encrypt(keyType, Encoding.UTF8.GetBytes(plainText), Encoding.UTF8.GetBytes(entropy), description));
        }

        /// <summary>
        /// Encrypts a byte array.
        /// </summary>
        /// <param name="keyType">Indicates whether the key is user-specific or machine-specific.</param>
        /// <param name="plainTextBytes">The array to be encrypted.</param>
        /// <param name="entropyBytes">Random noise to make decryption more difficult.</param>
        /// <param name="description">The description of the secret.</param>
        /// <returns>A byte array with the encrypted data.</returns>
        /// <remarks>This method may throw a Win32Exception. 
        /// Common error codes:
        /// -2146893813 : CRYPTPROTECT_UI_FORBIDDEN
        /// -2146893802 : NTE_BAD_LEN
        /// -2146893819 : ERROR_ACCESS_DENIED
        /// </remarks>
        public static byte[] Encrypt(KeyType keyType, byte[] plainTextBytes, byte[] entropyBytes, string description)
        {
            // Use empty array for null parameters
            if (plainTextBytes == null) plainTextBytes = new byte[0];
            // Null arrays become empty arrays, so InitBLOB always allocates and fills a real
            // buffer, possibly of length zero. Empty entropy therefore reaches the native call as
            // a blob of size 0, not as a null pointer.
            if (entropyBytes == null) entropyBytes = new byte[0];
            // The description string is marshaled straight into CryptProtectData as the data
            // description, so a null is replaced with an empty string first.
            if (description == null) description = string.Empty;

            // All three blobs start with Data equal to IntPtr.Zero. This lets the finally block
            // tell a buffer that was allocated from one that was never created because an earlier
            // step threw.
            DataBlob plainTextBlob = new DataBlob();
            DataBlob cipherTextBlob = new DataBlob();
            DataBlob entropyBlob = new DataBlob();

            PromptStruct prompt = new PromptStruct();
            // The prompt is filled before the try block. It holds no unmanaged memory of its own,
            // so the finally block has nothing to release for it.
            InitPrompt(ref prompt);

            // Everything from blob allocation to the copy-out sits in one try, so the finally
            // block frees the buffers on success and on every failure path alike.
            try
            {
                // Convert byte arrays to memory blobs
                try
                {
                    // An InitBLOB failure is rewrapped with a message that names the failing blob.
                    // The outer catch then wraps it once more, so the original error ends up two
                    // levels deep.
                    InitBLOB(plainTextBytes, ref plainTextBlob);
                }
                catch (Exception ex)
                {
                    throw new Exception("Cannot initialize plaintext BLOB.", ex);
                }
                try
                {
                    InitBLOB(entropyBytes, ref entropyBlob);
                }
                catch (Exception ex)
                {
                    throw new Exception("Cannot initialize entropy BLOB.", ex);
                }

                // The flags are built from bits. UserKey gives 0x1 (UI forbidden only), and
                // MachineKey gives 0x1 | 0x4 = 0x5. The KeyType enum values themselves are never
                // passed to the native call; they are only compared here.
                int flags = CRYPTPROTECT_UI_FORBIDDEN;

                // Set flags for sharing encrypted key with entire system
                if (keyType == KeyType.MachineKey)
                    flags |= CRYPTPROTECT_LOCAL_MACHINE;

                // Encrypt plainText
                bool success = CryptProtectData(ref plainTextBlob, description, ref entropyBlob, IntPtr.Zero, 
                    ref prompt, flags, ref cipherTextBlob);
                // GetLastWin32Error is read as the first step after the failed call. It relies on
                // SetLastError = true in the DllImport, so the code is captured before any later
                // call can overwrite it.
                if (false == success)
                {
                    int errCode = Marshal.GetLastWin32Error();
                    // The Win32Exception becomes the inner exception. With the outer wrap the
                    // chain reads "Encryption failed", then "CryptProtectData call failed.", then
                    // the Win32Exception, so a caller who needs the error code must walk
                    // InnerException twice.
                    throw new Exception("CryptProtectData call failed.", new Win32Exception(errCode));
                }

                // Create a byte array big enough to hold the encrypted data
                byte[] cipherTextBytes = new byte[cipherTextBlob.Size];

                // Copy encrypted data to the array
                Marshal.Copy(cipherTextBlob.Data, cipherTextBytes, 0, cipherTextBlob.Size);

                // Return encrypted bytes
                return cipherTextBytes;

            }
            catch (Exception ex)
            {
                // Wrap the entire process in a try catch block
                throw new Exception("Encryption failed. See inner exception for details.", ex);
            }
            finally
            {
                // Release all allocated memory blocks
                if (plainTextBlob.Data != IntPtr.Zero)
                    Marshal.FreeHGlobal(plainTextBlob.Data);
                // cipherTextBlob.Data was filled in by CryptProtectData rather than by InitBLOB.
                // It is released here together with the plaintext and entropy buffers that
                // InitBLOB allocated.
                if (cipherTextBlob.Data != IntPtr.Zero)
                    Marshal.FreeHGlobal(cipherTextBlob.Data);
                if (entropyBlob.Data != IntPtr.Zero)
                    Marshal.FreeHGlobal(entropyBlob.Data);
            }
        }

        /// <summary>
        /// Decrypts a Base64 string.
        /// </summary>
        /// <param name="cipherText">The Base64 string to be decrypted.</param>
        /// <returns>A string with the decrypted data.</returns>
        /// <remarks>This method may throw a Win32Exception. 
        /// Common error codes:
        /// -2146893813 : CRYPTPROTECT_UI_FORBIDDEN
        /// -2146893802 : NTE_BAD_LEN
        /// -2146893819 : ERROR_ACCESS_DENIED
        /// </remarks>
        public static string Decrypt(string cipherText)
        {
            string description;
            // Decrypts with empty entropy and discards the stored description, so it only succeeds
            // for data that was encrypted with empty or null entropy. Malformed Base64 throws
            // FormatException from Convert.FromBase64String before any native call, and that
            // exception is not wrapped in the "Decryption failed" message.
            return Decrypt(cipherText, string.Empty, out description);
        }

        /// <summary>
        /// Decrypts a Base64 string.
        /// </summary>
        /// <param name="cipherText">The Base64 string to be decrypted.</param>
        /// <param name="description">The original description of the data.</param>
        /// <returns>A string with the decrypted data.</returns>
        /// <remarks>This method may throw a Win32Exception. 
        /// Common error codes:
        /// -2146893813 : CRYPTPROTECT_UI_FORBIDDEN
        /// -2146893802 : NTE_BAD_LEN
        /// -2146893819 : ERROR_ACCESS_DENIED
        /// </remarks>
        public static string Decrypt(string cipherText, out string description)
        {
            // Works like Decrypt(string) with empty entropy, but hands the description read from
            // the protected data back to the caller.
            return Decrypt(cipherText, string.Empty, out description);
        }

        /// <summary>
        /// Decrypts a Base64 string.
        /// </summary>
        /// <param name="cipherText">The Base64 string to be decrypted.</param>
        /// <param name="entropy">Random noise to make decryption more difficult.</param>
        /// <param name="description">The original description of the data.</param>
        /// <returns>A string with the decrypted data.</returns>
        /// <remarks>This method may throw a Win32Exception. 
        /// Common error codes:
        /// -2146893813 : CRYPTPROTECT_UI_FORBIDDEN
        /// -2146893802 : NTE_BAD_LEN
        /// -2146893819 : ERROR_ACCESS_DENIED
        /// </remarks>
        public static string Decrypt(string cipherText, string entropy, out string description)
        {
            // Use empty string for null entropy
            if (entropy == null) entropy = string.Empty;

            // Convert Base64 strings to byte arrays
            return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(cipherText), 
                Encoding.UTF8.GetBytes(entropy), out description));
        }

        /// <summary>
        /// Decrypts a byte array.
        /// </summary>
        /// <param name="cipherTextBytes">The array to be decrypted.</param>
        /// <param name="entropyBytes">Random noise to make decryption more difficult.</param>
        /// <param name="description">The original description of the data.</param>
        /// <returns>A byte array with the decrypted data.</returns>
        /// <remarks>This method may throw a Win32Exception. 
        /// Common error codes:
        /// -2146893813 : CRYPTPROTECT_UI_FORBIDDEN
        /// -2146893802 : NTE_BAD_LEN
        /// -2146893819 : ERROR_ACCESS_DENIED
        /// </remarks>
        public static byte[] Decrypt(byte[] cipherTextBytes, byte[] entropyBytes,
            out string description)
        {
            // Unlike Encrypt, this overload does not replace null arrays itself. InitBLOB turns a
            // null cipherTextBytes or entropyBytes into a zero-length blob. An empty ciphertext
            // blob then makes CryptUnprotectData fail, which surfaces as a wrapped Win32Exception.
            DataBlob plainTextBlob = new DataBlob();
            DataBlob cipherTextBlob = new DataBlob();
            DataBlob entropyBlob = new DataBlob();

            PromptStruct prompt = new PromptStruct();
            InitPrompt(ref prompt);
            // The out parameter is set to empty before any step that can throw. It is then passed
            // by reference to CryptUnprotectData, and on success the marshaled result replaces it.
            description = string.Empty;

            try
            {
                // Convert ciphertext bytes into a BLOB structure
                try
                {
                    InitBLOB(cipherTextBytes, ref cipherTextBlob);
                }
                catch (Exception ex)
                {
                    throw new Exception("Cannot initialize ciphertext BLOB.", ex);
                }
                // Entropy must be byte-for-byte the same as the entropy used when encrypting, so
                // the string overloads must use the same UTF-8 text on both sides.
                try
                {
                    InitBLOB(entropyBytes, ref entropyBlob);
                }
                catch (Exception ex)
                {
                    throw new Exception("Cannot initialize entropy BLOB.", ex);
                }      

                // Disable any types of UI
                int flags = CRYPTPROTECT_UI_FORBIDDEN;

                // Call DPAPI to decrypt data
                bool success = CryptUnprotectData(ref cipherTextBlob, ref description, ref entropyBlob, 
                    IntPtr.Zero, ref prompt, flags, ref plainTextBlob);
                // Decryption passes only the UI-forbidden flag and no key-type flag. Whether the
                // data was protected for the user or for the machine is recorded in the protected
                // data itself, so MachineKey output goes through the same call as UserKey output.
                if (false == success)
                {
                    // Throw an exception with the win32 error code
                    int errCode = Marshal.GetLastWin32Error();
                    // As in Encrypt, the error code is captured immediately and ends up two
                    // exceptions deep, under "Decryption failed" and "CryptUnprotectData call
                    // failed.".
                    throw new Exception("CryptUnprotectData call failed.", new Win32Exception(errCode));
                }

                // Create a byte array to hold the decrypted data
                byte[] plainTextBytes = new byte[plainTextBlob.Size];

                // Copy decrypted bytes to the byte array
                Marshal.Copy(plainTextBlob.Data, plainTextBytes, 0, plainTextBlob.Size);

                // Return the decrypted data
                return plainTextBytes;
            }
            catch (Exception ex)
            {
                // Wrap all exceptions in new exception
                throw new Exception("Decryption failed. See inner exception for details.", ex);
            }
            finally
            {
                // Release memory allocated for data buffers
                if (plainTextBlob.Data != IntPtr.Zero)
                    Marshal.FreeHGlobal(plainTextBlob.Data);
                // plainTextBlob holds the buffer that CryptUnprotectData allocated for the
                // decrypted bytes, while the ciphertext and entropy buffers came from InitBLOB.
                // Each is freed only if its pointer was set.
                if (cipherTextBlob.Data != IntPtr.Zero)
                    Marshal.FreeHGlobal(cipherTextBlob.Data);
                if (entropyBlob.Data != IntPtr.Zero)
                    Marshal.FreeHGlobal(entropyBlob.Data);
            }
        }

        #endregion

        #endregion
    }
}
