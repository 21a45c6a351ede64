/*
 * Checks that a file carries a signature from an expected signer and, optionally, that Windows
 * trusts it. IsSignedBy reads the signer certificate from the file, stores it in X509Cert2 and
 * compares its thumbprint with the given list. IsSignedByAndTrusted runs that check first, then
 * checks the certificate chain, and finally calls WinVerifyTrust on the file through the nested
 * structs laid out in unmanaged memory. Every failing path returns false and leaves a reason in
 * LastError, and the instance keeps this state between calls.
 */
namespace Belviren.Tools {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// <para>
    /// This class wraps the Win32 API function WinVerifyTrust()
    /// which provides visibility into the trust/verification
    /// status of a given executable.
    /// </para>
    /// </summary>
    public partial class X509SignatureChecker
    {
        /// <summary>
        /// <para>Simple wrapper for the Win32 API function, Wintrust.WinVerifyTrust().</para>
        /// </summary>
        /// <param name="hwnd"> Unused - set to IntPtr.Zero</param>
        /// <param name="pgActionID">
        /// <para>Id of the action to perform. Use GUID {00AAC56B-CD44-11D0-8CC2-00C04FC295EE} - "WINTRUST_ACTION_GENERIC_VERIFY_V2",</para>
        /// <para>defined in Wintrust.h to verify using Authenticode(tm).</para>
        /// </param>
        /// <param name="pWinTrustData">data to be passed on</param>
        /// <returns></returns>
        [DllImport("Wintrust.dll", EntryPoint = "WinVerifyTrust")]
        private static extern uint WinVerifyTrust(IntPtr hwnd, IntPtr pgActionID, IntPtr pWinTrustData);

        /// <summary>
        /// Holds the signer certificate of the last file whose signature could be read. It is
        /// replaced only on a successful read, so after a failed read it still holds the earlier
        /// certificate.
        /// </summary>
        private X509Certificate2 m_X509Cert2;
        /// <summary>
        /// Holds the reason for the most recent false result. IsSignedBy clears it to an empty
        /// string at the start of each check.
        /// </summary>
        private string m_strLastError;

        public X509SignatureChecker()
        {
            SetX509Cert2(null);
        }

        /// <summary>
        /// Gets X509 Certificate 2 wrapper
        /// </summary>
        public X509Certificate2 X509Cert2
        {
            get
            {
                return m_X509Cert2;
            }
        }

        private void SetX509Cert2(X509Certificate2 value)
        {
            m_X509Cert2 = value;
        }

        /// <summary>
        /// Gets the last error.
        /// </summary>
        public string LastError
        {
            get
            {
                return m_strLastError;
            }
        }

        private void SetLastError(string strLastError)
        {
            m_strLastError = strLastError;
        }

        /// <summary>
        /// <para>Verifies the digital signature of a file by checking the computer's list of</para>
        /// <para>known, trusted certificate authorities & their public keys as well as revoked certificates etc.</para>
        /// </summary>
        /// <param name="strFilePath">Full path of file to be verified.</param>
        /// <returns>
        /// <para>The result value is from Wintrust.WinVerifyTrust() WinError.h</para>
        /// </returns>
        private static uint WinVerifyTrust(string strFilePath)
        {
            // "WINTRUST_ACTION_GENERIC_VERIFY_V2" GUID
            Guid guidWVTAction = new Guid("{00AAC56B-CD44-11D0-8CC2-00C04FC295EE}");
            // Stays 0 only if the native call returns 0. Zero is the success code, and the caller
            // reads any other value as failure.
            uint uintResult = 0;
            // The action GUID goes into an unmanaged block because the native function takes a
            // pointer to it rather than a value.
            IntPtr ptrGUIDPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
            IntPtr ptrWINTRUST_DATAPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustData)));

            // The using disposes the file-info struct after the call. With Guid.Empty as the
            // subject it holds no unmanaged subject block, so its Dispose frees nothing.
            using (WinTrustFileInfo wintrustFileInfo = new WinTrustFileInfo(strFilePath, Guid.Empty))
            {
                try
                {
                    // Copies the file info, including a native copy of the path string, into a
                    // newly allocated block referenced by fileInfoPointer.
                    WinTrustData winTrustData = new WinTrustData(wintrustFileInfo);
                    try
                    {
                        Marshal.StructureToPtr(guidWVTAction, ptrGUIDPtr, true);
                        // The struct is copied into unmanaged memory so the native function sees its
                        // sequential layout, with the size stored in structSize.
                        Marshal.StructureToPtr(winTrustData, ptrWINTRUST_DATAPtr, true);

                        // WinVerifyTrust is the Win32 API call which performs all of the magic; the
                        // first param is unused, thus its zero.
                        uintResult = WinVerifyTrust(IntPtr.Zero, ptrGUIDPtr, ptrWINTRUST_DATAPtr);
                    }
                    finally
                    {
                        winTrustData.Dispose();
                    }
                }
                finally
                {
                    // Freed in finally so both blocks are released even if marshaling or the
                    // native call throws.
                    Marshal.FreeHGlobal(ptrWINTRUST_DATAPtr);
                    Marshal.FreeHGlobal(ptrGUIDPtr);
                }
            }

            return uintResult;
        }

        /// <summary>
        /// <para>Determines whether the specified file is digitally signed and verified.</para>
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="fingerprints">A List of known thumbprints without blanks.</param>
        /// <returns>
        /// <see langword="true" /> if is validly signed; otherwise, <see langword="false" />.
        /// </returns>
        public bool IsSignedBy(string fileName, List<string> fingerprints)
        {
            // Cleared first, so a true result leaves LastError empty and the chain-status loop in
            // IsSignedByAndTrusted appends to empty text.
            SetLastError(string.Empty);
            // File.Exists also returns false for a null or empty name and for a path the process
            // cannot read, so such input ends here.
            if (!File.Exists(fileName))
            {
                SetLastError("fileName does not exist.");
                return false;
            }

            // An empty list could never match, so it is reported as a setup error rather than as a
            // mismatch.
            if (fingerprints == null ||
                fingerprints.Count == 0)
            {
                SetLastError("fingerprints not set.");
                return false;
            }

            try
            {
                // CreateFromSignedFile throws when the file has no embedded signature, and any
                // such exception becomes the false result below.
                X509Certificate x509cert = X509Certificate.CreateFromSignedFile(fileName);
                SetX509Cert2(new X509Certificate2(x509cert));
            }
            catch
            {
                SetLastError("fileName has no valid signature.");
                return false;
            }

            string certThumbprint = X509Cert2.Thumbprint;
            // Thumbprint is the certificate hash in hex. The ordinal, case-insensitive compare
            // lets "ab12..." match "AB12...", but an entry that contains spaces or colons never
            // matches.
            if (!fingerprints.Exists(delegate(string thumbprint) { return string.Equals(thumbprint, certThumbprint, StringComparison.OrdinalIgnoreCase); }))
            {
                SetLastError("Certificate thumbprint does not match fingerprints list.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// <para>Determines whether the specified file is digitally signed and verified.</para>
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="fingerprints">A List of known thumbprints without blanks.</param>
        /// <returns>
        /// <see langword="true" /> if is validly signed and verified; otherwise, <see langword="false" />.
        /// </returns>
        public bool IsSignedByAndTrusted(string fileName, List<string> fingerprints)
        {
            // The signer check comes first, so X509Cert2 is set before the trust checks below read
            // it.
            if (!IsSignedBy(fileName, fingerprints))
            {
                return false;
            }

            // Verify applies the default chain policy, including validity times. When it fails,
            // the chain is rebuilt below with time checks ignored, so a certificate whose only
            // problem is its validity period still passes.
            if (!X509Cert2.Verify())
            {
                X509Chain chain1 = null;
                try
                {
                    chain1 = new X509Chain();
                    // ignore time check
                    chain1.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                    // Build returning false means a problem other than time remains. Each status
                    // text is appended to LastError, followed by a period and a space.
                    if (!chain1.Build(X509Cert2))
                    {
                        foreach (X509ChainStatus status1 in chain1.ChainStatus)
                        {
                            SetLastError(this.LastError + status1.StatusInformation + ". ");
                        }

                        return false;
                    }
                }
                catch (Exception)
                {
                    // Any exception during chain building gives a generic message and false.
                    SetLastError("Error in signature verification.");
                    return false;
                }
                finally
                {
                    if (chain1 != null)
                    {
                        chain1.Reset();
                    }
                }
            }

            // Runs even after Verify succeeds, so the file must also pass the Windows trust check
            // against its signature.
            uint res = WinVerifyTrust(fileName);
            if (res > 0)
            {
                // Any nonzero code is shown in hex; for example, 255 gives "Windows signature
                // trust verification error 0xFF .".
                SetLastError(string.Format("Windows signature trust verification error 0x{0:X} .", res));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Struct wrapper.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct WinTrustFileInfo : IDisposable
        {
            public uint structSize;
            /// <summary>
            /// With CharSet.Unicode the path is marshaled as a pointer to a wide-character string.
            /// </summary>
            [MarshalAs(UnmanagedType.LPTStr)] public string filePath; // required, file name to be verified
            public IntPtr stateData; // optional, open handle to FilePath
            public IntPtr knownSubject; // optional: subject type if it is known

            /// <summary>
            /// Initializes a new instance of the <see cref="WinTrustFileInfo"/> struct.
            /// </summary>
            /// <param name="strFilePath">The string file path.</param>
            /// <param name="guidSubject">The unique identifier subject.</param>
            public WinTrustFileInfo(string strFilePath, Guid guidSubject)
            {
                // Marshal.SizeOf gives the unmanaged size: 16 bytes in a 32-bit process and 32 in
                // a 64-bit one, where the uint is padded to pointer alignment.
                structSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo));
                filePath = strFilePath;
                // Guid.Empty means there is no known subject, so no unmanaged block is allocated
                // and Dispose has nothing to free.
                if (guidSubject == Guid.Empty)
                {
                    knownSubject = IntPtr.Zero;
                }
                else
                {
                    // Otherwise the subject GUID is copied into its own block, which this struct
                    // owns until Dispose.
                    knownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                    Marshal.StructureToPtr(guidSubject, knownSubject, true);
                }

                stateData = IntPtr.Zero;
            }

            /// <inheritdoc />
            /// <summary>
            /// Releases unmanaged and - optionally - managed resources.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
            }

            private void Dispose(bool disposing)
            {
                // Frees the subject block only when one was allocated.
                if (knownSubject != IntPtr.Zero)
                {
                    Marshal.DestroyStructure(knownSubject, typeof(Guid));
                    Marshal.FreeHGlobal(knownSubject);
                }
            }
        }

        /// <summary>
        /// Struct wrapper.
        /// </summary>
        internal struct WinTrustData : IDisposable
        {
            public uint structSize;
            public IntPtr policyCallbackData;
            public IntPtr sipClientData;
            public UIActions uiChoice;
            public RevocationCheckFlags revocationChecks;
            public UnionChoice unionChoice;
            public IntPtr fileInfoPointer;
            public StateActions stateAction;
            public IntPtr stateDataPointer;
            private IntPtr urlReference;
            public ProviderFlags providerFlags;
            public UIContext uiContext;

            /// <summary>
            /// Initializes a new instance of the <see cref="WinTrustData" /> struct.
            /// </summary>
            /// <param name="wintrustFileInfo">The wintrust file information.</param>
            public WinTrustData(WinTrustFileInfo wintrustFileInfo)
            {
                structSize = (uint)Marshal.SizeOf(typeof(WinTrustData));
                fileInfoPointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
                // fDeleteOld is false because the block is fresh and holds no earlier string to
                // free. The native path copy made here belongs to fileInfoPointer.
                Marshal.StructureToPtr(wintrustFileInfo, fileInfoPointer, false);
                policyCallbackData = IntPtr.Zero;
                sipClientData = IntPtr.Zero;
                // Together with the next three fields this requests no UI, no revocation lookup, a
                // single file as the subject and a one-shot verify action with no state handle
                // kept.
                uiChoice = UIActions.SilentMode;
                revocationChecks = RevocationCheckFlags.None;
                unionChoice = UnionChoice.File;
                stateAction = StateActions.Verify;

                stateDataPointer = IntPtr.Zero;
                urlReference = IntPtr.Zero;

                providerFlags = ProviderFlags.RevocationCheckNone | ProviderFlags.HashOnly;
                uiContext = UIContext.Execute;
            }

            public void Dispose()
            {
                Dispose(true);
            }

            private void Dispose(bool disposing)
            {
                // Only the file form of the union owns a fileInfoPointer block to release.
                if (unionChoice == UnionChoice.File)
                {
                    WinTrustFileInfo winTrustFileInfo;

                    winTrustFileInfo = (WinTrustFileInfo)Marshal.PtrToStructure(fileInfoPointer, typeof(WinTrustFileInfo));

                    winTrustFileInfo.Dispose();
                    //
                    // Free the global memory that may have been allocated by local variable file_info.
                    //
                    Marshal.DestroyStructure(fileInfoPointer, typeof(WinTrustFileInfo));
                }

                //
                // Free the global memory that was allocated for the file info pointer.
                //
                Marshal.FreeHGlobal(fileInfoPointer);
            }
        }
    }
}
