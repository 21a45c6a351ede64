/*
 * Holds the Outlook Application object shared by the other helpers and derives version checks and
 * HKEY_CURRENT_USER Office registry paths from it. Other helpers read Application.Session, so
 * Application must be set before they run. OutlookVersion reparses Application.Version on each
 * read, so every version flag and path follows the current Application. Each path property writes
 * the major version, or the major.minor pair, into its path and falls back to a path without a
 * version, logging the error, when that fails. It also opens print preview for an inspector.
 */
using Belviren.Tools;
using Belviren.Tools.Logging;
using System;


namespace Belviren.OutlookCommon
{
    public static class GupOutlookCommon
    {
        #region Version de Outlook

        /// <summary>
        /// The values equal the Outlook major version numbers that the IsOL properties compare
        /// against.
        /// </summary>
        public enum E_OlVersion
        {
            Ol2010 = 14,
            Ol2013 = 15,
            Ol2016 = 16
        }

        public const int cOL2013AccountTypeEas = 4;

        public const string cMessageClass_PgpMimeInfoPath = "IPM.InfoPathForm.gpg4o";
        public const string cMessageClass_PgpMimeNote = "IPM.Note.gpg4o";
        public const string cMessageClass_PgpMimeEncSign = "IPM.InfoPathForm.gpg4oEncryptedSigned";
        public const string cMessageClass_PgpMimeSign = "IPM.InfoPathForm.gpg4oSigned";
        public const string cMessageClass_PgpMime_EncryptedSigned = "IPM.InfoPathForm.gpg4oEncryptedSigned.SMIME.MultipartSigned";
        public const string cMessageClass_PgpMime_SignedOnly = "IPM.InfoPathForm.gpg4oSigned.SMIME.MultipartSigned";
        public const string cMessageClass_PgpMime_ToRestore = "IPM.Note.gpg4oToRestore";

        public const string cMessageClass_Default = "IPM.Note";

        public const string cMessageClass_gpgOL_encrypted = "IPM.Note.GpgOL.MultipartEncrypted";
        public const string cMessageClass_gpgOL_signed = "IPM.Note.GpgOL.MultipartSigned";
        #endregion

        /// <summary>
        /// Static, so one Application instance is shared by every helper that reads it.
        /// </summary>
        private static Microsoft.Office.Interop.Outlook.Application _application;

        public static Microsoft.Office.Interop.Outlook.Application Application
        {
            get { return _application; }
            set
            {
                // Assigning a new Application also clears privVersion.
                privVersion = null;
                _application = value;
            }
        }

        static Version privVersion;

        public static Version OutlookVersion
        {
            get
            {
                if (Application != null)
                {
                    return new Version( Application.Version );
                }
                else
                {
                    return new Version( 0, 0, 0, 0 );
                }
            }
        }

        public static bool IsOL2010
        {
            get
            {
                // Only the major version is compared; "15.0.4569.1506", for instance, gives 15, so
                // IsOL2013 is true.
                return OutlookVersion.Major == 14;
            }
        }

        public static bool IsOL2013
        {
            get
            {
                return OutlookVersion.Major == 15;
            }
        }

        public static bool IsOL2016
        {
            get
            {
                return OutlookVersion.Major == 16;
            }
        }
        public static bool IsOL2019
        {
            get
            {
                return OutlookVersion.Major == 16;
            }
        }

        public static bool IsOL2016_OR_2019
        {
            get
            {
                return IsOL2016 || IsOL2019;
            }
        }

        /// <summary>
        /// Attention : il s'agit de policies type GPO !
        /// A eviter si possible. RegPath_Outlook_Options_Mail est bien plus sûr !
        /// </summary>
        public static string RegPath_Policies_Outlook
        {
            get
            {
                try
                {
                    // Formats the major version as "{major}.0", so 16 gives
                    // ...\office\16.0\outlook\; when the version cannot be parsed the version-less
                    // "overall" policies path is returned.
                    return string.Format( @"HKEY_CURRENT_USER\Software\Policies\Microsoft\office\{0}.0\outlook\", OutlookVersion.Major );
                }
                catch (Exception ex)
                {
                    GupLogger.LogException( ex );
                    return @"HKEY_CURRENT_USER\Software\Policies\Microsoft\office\overall\";
                }
            }
        }

        public static string RegPath_Office_Outlook
        {
            get
            {
                try
                {
                    return string.Format( @"HKEY_CURRENT_USER\Software\Microsoft\office\{0}.0\Outlook\", OutlookVersion.Major );
                }
                catch (Exception ex)
                {
                    GupLogger.LogException( ex );
                    return @"HKEY_CURRENT_USER\Software\Microsoft\office\Outlook\";
                }
            }
        }

        /// <summary>
        /// Appends relativePath with Path.Combine, which joins with a backslash; a null or empty
        /// relativePath returns the base path. With version 16.0.x, RegPath_Office("Common") gives
        /// HKEY_CURRENT_USER\Software\Microsoft\Office\16.0\Common.
        /// </summary>
        public static string RegPath_Office(string relativePath = "")
        {
            string curPath;
            try
            {
                // ToString(2) keeps only major and minor, such as "16.0".
                curPath = string.Format( @"HKEY_CURRENT_USER\Software\Microsoft\Office\{0}", OutlookVersion.ToString( 2 ) );
            }
            catch (Exception ex)
            {
                GupLogger.LogException( ex );
                curPath = @"HKEY_CURRENT_USER\Software\Microsoft\Office";
            }
            if (!string.IsNullOrEmpty( relativePath ))
            {
                return System.IO.Path.Combine( curPath, relativePath );
            }
            return curPath;
        }

        public static string RegPath_Office_Common
        {
            get
            {
                try
                {
                    return string.Format( @"HKEY_CURRENT_USER\Software\Microsoft\Office\{0}\Common", OutlookVersion.ToString( 2 ) );
                }
                catch (Exception ex)
                {
                    GupLogger.LogException( ex );
                    return @"HKEY_CURRENT_USER\Software\Microsoft\Office\Common";
                }
            }
        }

        public static string RegPath_Office_Common_MailSettings
        {
            get
            {
                // Inherits RegPath_Office_Common's fallback, so a bad version gives
                // ...\Office\Common\MailSettings.
                return RegPath_Office_Common + @"\MailSettings";
            }
        }

        public static string RegPath_Outlook_Options_Mail
        {
            get
            {
                try
                {
                    return string.Format( @"HKEY_CURRENT_USER\Software\Microsoft\Office\{0}\Outlook\Options\Mail", OutlookVersion.ToString( 2 ) );
                }
                catch (Exception ex)
                {
                    GupLogger.LogException( ex );
                    return @"HKEY_CURRENT_USER\Software\Microsoft\Office\Outlook\Options\Mail";
                }
            }
        }

        public static string RegPath_Outlook_Preferences
        {
            get
            {
                try
                {
                    return string.Format( @"HKEY_CURRENT_USER\Software\Microsoft\Office\{0}\Outlook\Preferences", OutlookVersion.ToString( 2 ) );
                }
                catch (Exception ex)
                {
                    GupLogger.LogException( ex );
                    return @"HKEY_CURRENT_USER\Software\Microsoft\office\Outlook\Preferences";
                }
            }
        }

        public static string RegPath_Outlook_Options_MsHtml_International
        {
            get
            {
                try
                {
                    return string.Format( @"HKEY_CURRENT_USER\Software\Microsoft\Office\{0}\Outlook\options\msHtml\International", OutlookVersion.ToString( 2 ) );
                }
                catch (Exception ex)
                {
                    GupLogger.LogException( ex );
                    return @"HKEY_CURRENT_USER\Software\Microsoft\office\Outlook\options\msHtml\International";
                }
            }
        }

        /// <summary>
        /// Opens print preview for the inspector by running the FilePrintPreview command through
        /// CommandBars.ExecuteMso. A null inspector does nothing, a failing command is only logged,
        /// and the CommandBars object, once obtained, is released either way.
        /// </summary>
        public static void ShowPrintPreview(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            if (inspector != null)
            {
                Microsoft.Office.Core.CommandBars bars = inspector.CommandBars;
                try
                {
                    bars.ExecuteMso( "FilePrintPreview" );
                }
                catch (Exception ex)
                {
                    GupLogger.LogException( ex );
                }
                finally
                {
                    bars.ReleaseComObject();
                }
            }
        }
    }
}
