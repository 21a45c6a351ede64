/*
 * Static entry point for logging: the log, level and start/stop methods all forward to one shared
 * GupFastLogger held in m_Logger, which GetBasicLogger also hands out, so ModuleLogger instances
 * without a file of their own write through the same instance and level. Native code can log
 * through the delegate from GetCallBackLoggerDelegate, kept reachable by a GCHandle from first
 * request until StopLogging frees it. Log text is scrubbed by chains of regex replacements:
 * maskSetupLogStr runs RegExpMaskingF1, RegExpMaskingAll, regExpReplacerOthers and
 * MaskingFilenames in that order, while MaskingDataForSetupLog runs regExpReplacerOthers with
 * filename masking and then MaskingDataSetupProperties. DeleteLogFiles trims a directory to its
 * newest matching files.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections.Generic;
using System.Management;
using static Belviren.Tools.Logging.GupLogger;

namespace Belviren.Tools.Logging
{
    public class GupLogger
    {
        // Define your DLL entry function type
        public delegate void LoggerDelegate([MarshalAs(UnmanagedType.LPTStr)] string logMessage);
        /// <summary>
        /// Parameterless action that LogExpressionEX runs and guards.
        /// </summary>
        public delegate void DelegateExceptionLogger();

        internal static string sMachineName = WebUtility.HtmlDecode("COMPUTERNAME");
        /// <summary>
        /// Lower numbers are more severe: 1 to 8 is the scale that LogEvent and ModuleLogger switch
        /// on or compare against after GupFastLogger.BaseLevel, so checks such as "below LogDebug"
        /// depend on this numeric order.
        /// </summary>
        public enum EGupLogType
        {
            None = 0,
            LogAlways = 1, // normal event that must be logged always (e.g. python started or stopped)
            LogFatal = 2, // not recoverable anymore and everything goes down (e.g. python stack corrupt)
            LogError = 3, // a error occured (all results which will be wrong causes by this issue)
            LogDebug = 4, // debug messages to detect log trace
            LogInfo = 5, // event log and automatic repair steps
            LogFunc = 6, // function call
            LogTime = 7, // logging for timing checks
            LogStack = 8, // logging data stack dumps
            // the names the callers use; GupFastLogger.BaseLevel places each on the scale above
            Always = 20, Quiet, Application, eCONSOLE,
            Fatal = 30, Corruption, eHighError, Severe,
            Error = 40, eConfigError, Exception, Config, Warning, Warn, WARN, eWarning, MajorWarning, Gpg,
            Debug = 60, DEBUG, LOG_DEBUG, Normal, eNormal, Log, LAuto,
            Info = 70, Information, TechInfo, Notice,
            Detail = 80, eTrace, GPGLogging, OLCryptoMediatorLogging,
            DebugBulk = 90, ObjectTrace,
        }
        /// <summary>
        /// Bit flags, one per level from LogCatAlways = 2 to LogCatStack = 256, so several
        /// categories combine with bitwise OR into one short; no member uses the bit value 1.
        /// </summary>
        [Flags]
        public enum EGupLogCategorie : short
        {
            None = 0,
            LogCatAlways = 2, // normal event that must be logged always (e.g. python started or stopped)
            LogCatFatal = 4, // not recoverable anymore and everything goes down (e.g. python stack corrupt)
            LogCatError = 8, // a error occured (all results which will be wrong causes by this issue)
            LogCatDebug = 16, // debug messages to detect log trace
            LogCatInfo = 32, // event log and automatic repair steps
            LogCatFunc = 64, // function call
            LogCatTime = 128, // logging for timing checks
            LogCatStack = 256, // logging data stack dumps
        }
        /// <summary>
        /// None plus three settings of increasing detail; the alias names share the numeric values,
        /// so parsing "Warning" gives the same value as Normal.
        /// </summary>
        public enum EGupLogTypeSettings
        {
            None = 0,
            Spare = 1,
            Normal = 2,
            Detailed = 3,
            // the options page's names for the same levels, in the order of its log level box
            Error = Spare,
            Warning = Normal,
            Information = Detailed,
        }

        /// <summary>
        /// ModuleLogger declares its own cDefaultLogType of LogError, so the two defaults of the
        /// same name differ.
        /// </summary>
        public const EGupLogType cDefaultLogType = EGupLogType.LogFunc;
        public const EGupLogTypeSettings cDefaultLogTypeSettings = EGupLogTypeSettings.Normal;

        /// <summary>
        /// Normal (unpinned) handle that roots the callback delegate so the garbage collector does
        /// not reclaim it while native code may still call it; the default struct value counts as
        /// not allocated.
        /// </summary>
        private static GCHandle _gcHandleLogger;

        // This is the function we will pass to the DLL
        public static void CallBackLogger([MarshalAs(UnmanagedType.LPTStr)] string logMessage)
        {
            GupLogger.LogString(logMessage);
        }

        /// <summary>
        /// Created at type initialisation and never replaced; every static method here uses it, and
        /// ModuleLogger casts GetBasicLogger's result back to GupFastLogger, so this must stay a
        /// GupFastLogger.
        /// </summary>
        static GupFastLogger m_Logger = new GupFastLogger();

        #region ****** Masking Functions ******* 
        /// <summary>
        /// Built once and reused, while RegExpMaskingAll also builds a few regexes per call. The
        /// lookahead (,|, '| '|,' |, ' |' ) requires a comma or quote separator after the argument,
        /// so an argument at the very end of the text without one is not matched.
        /// </summary>
        static readonly Regex sMaskingF1 = new Regex(@"(?<funcArg1>(F1=[^,;\s]+|CmdName=[^,;\|]+))(?=(,|, '| '|,' |, ' |' ))", RegexOptions.IgnoreCase);
        static readonly Regex sMaskingBelvirenName = new Regex(@"(?<fcm>[a-zA-Z]+14)", RegexOptions.IgnoreCase);
        static readonly Regex sMaskingWindowsUsername = new Regex(@"(?<role>imgwin[a-zA-Z0-9]+)", RegexOptions.IgnoreCase);
        static readonly Regex sMaskingF3 = new Regex(@"(?<funcArg3>F3=[^,;\s]+)", RegexOptions.IgnoreCase);
        static readonly Regex sMaskingPipeWithUnknown = new Regex(@"pipe: '?(\\\\\.\\pipe\\_Pipe[^,']+)", RegexOptions.IgnoreCase);
        static readonly Regex sMaskingFunc3a = new Regex(@"(?<pre>Func\[)no pipe info(?=(,|, '| '|,' |, ' |' ))", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        static readonly Regex sMaskingF2 = new Regex(@"(?<funcArg2>(F2=[^,;\s]+|Panel=[0-9]+))(?=(,|, '| '|,' |, ' |' ))", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        static readonly Regex sMaskingFunc1 = new Regex(@"(?<pre>Func\[)(?<funcBytes>[^,]+)[,']{0,1}(?<funcHandle>.+')(?<suffix>\])", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        static readonly Regex sMaskingFunc3 = new Regex(@"(?<pre>Func\[)(?<funcArg3>F3=[^,;\s]+)(?=(,|, '| '|,' |, ' |' ))", RegexOptions.IgnoreCase | RegexOptions.Multiline);
        static readonly Regex sMaskingFuncWb = new Regex(@"(?<pre>Func\[)(?<funcBytes>[^,]+)[,']{0,1}(?<funcHandle>.+')(?<suffix>\])");
        static readonly Regex sMaskingPipe = new Regex(@"(?<pipe>Pipe:[^,;]+-Pipe\w{0,1})", RegexOptions.IgnoreCase);
        static readonly Regex sMaskingPipe2 = new Regex(@"(?<pipe>_Pipe_[0-9a-z\-]+)", RegexOptions.IgnoreCase);
        static readonly Regex sMaskingPipe1 = new Regex(@"(?<pipe>Pipe:[^:]+)[,']+(?<pipeGuid>pipeGuid:.*\}+')", RegexOptions.IgnoreCase);
        static readonly Regex sMaskingEmail = new Regex(@"[^, ;:]+@[^, ;:<]+", RegexOptions.IgnoreCase);
        static readonly Regex sSetupLogMaskingStr1 = new Regex(@"""?((?<!\w)\\\\[a-z0-9._$-][^/:*?<>|^""\r\n]+)""?", RegexOptions.IgnoreCase);
        static readonly Regex sSetupLogMaskingStr2 = new Regex(@"File '(..[^']+)'", RegexOptions.IgnoreCase);
        static readonly Regex sSetupLogMaskingStr3 = new Regex(@"pipe: '(_Pipe[^,,]+)", RegexOptions.IgnoreCase);
        /// <summary>
        /// A letter run followed by at least four of letters, digits, '_', '.', '$' or '-';
        /// "report.txt" matches, and so does any run of five or more letters.
        /// </summary>
        private static readonly Regex sMaskingFilename = new Regex(@"([a-zA-Z]+[_A-Za-z0-9\.$-]{4,})", RegexOptions.IgnoreCase);

        /// <summary>
        /// Rewrites F1= and CmdName= arguments found by sMaskingF1; it runs only as the first stage
        /// of maskSetupLogStr.
        /// </summary>
        private static string RegExpMaskingF1( string e )
        {
            // Func[E=<PyCFuncPtr object at 0x03E73270>, F1=, F2=, F3=, '{'__class__': 'GupPyRedirect_STDOut', '_pipeIn': 1068,",
            return sMaskingF1.Replace( e, "$1XXXX" );
        }

        /// <summary>
        /// The replacements run in a fixed order and each later pattern sees the output of the
        /// earlier ones, so reordering them changes the result.
        /// </summary>
        private static string RegExpMaskingAll( string e )
        {
            //Func[E=, F1=, F2=, F3=, Panel=0, pipe: 'None']
            e = sMaskingPipeWithUnknown.Replace( e, "pipe: 'dummyPipe" );

            e = sMaskingF3.Replace( e, "XXXX" );

            e = sMaskingWindowsUsername.Replace( e, "imgxxxxxx" );

            e = sMaskingBelvirenName.Replace( e, "zzzzx14" );

            e = sMaskingFunc3.Replace( e, "$1F3=XXXX" );

            e = sMaskingFunc3a.Replace( e, "$1Xutks" );

            e = sMaskingF2.Replace( e, "F2=XXXX" );

            e = sMaskingFunc1.Replace( e, "$1XxXxX$3" );

            e = sMaskingPipe.Replace( e, "Pipe:asDfS1PipeXXX" );

            // r2 adds '_' to the character class of sMaskingPipe2, so in NamedPipeClientStream
            // messages a name like "_Pipe_ab_cd" is replaced whole by "dummyPipeX" instead of
            // sMaskingPipe2 taking only "_Pipe_ab" and leaving "_cd".
            if ( e.Contains( "NamedPipeClientStream" ) )
            {
                Regex r2 = new Regex( "(?<pipex>_Pipe_[0-9a-z_\\-]+)", RegexOptions.IgnoreCase );
                e = r2.Replace( e, "dummyPipeX" );
            }

            e = sMaskingPipe2.Replace( e, "dummyPipeXX" );

            // Group 1 keeps the "Pipe:..." part; the "pipeGuid:...}'" part after the comma or
            // quote is replaced.
            e = sMaskingPipe1.Replace( e, "$1 dummyPipeGuid'" );

            // Each F1= or CmdName= argument, key included, becomes "F1=XXXX", so a CmdName
            // argument appears as F1 in the output.
            Regex rmF1 = new Regex( @"(?<funcArg1>(F1=[^,;\s]+|CmdName=[^,;\|]+))(?=(,|, '| '|,' |, ' |' ))", RegexOptions.IgnoreCase );
            Match mmF1 = rmF1.Match( e );
            if ( mmF1.Success )
            {
                e = rmF1.Replace( e, "F1=XXXX" );
            }
            // F5= values run to the next comma or semicolon, so unlike the F1 pattern they may
            // include spaces.
            Regex rmF5 = new Regex( "(?<funcArg5>F5=[^,;]+)", RegexOptions.IgnoreCase );
            Match mmF5 = rmF5.Match( e );
            if ( mmF5.Success )
            {
                e = rmF5.Replace( e, "F5=XXXX" );
            }
            Match mmEmail = sMaskingEmail.Match( e );
            if ( mmEmail.Success && !e.ToLower().Contains( "guppydebug" ) )
            {
                string repVal = "MY_EMAIL";
                if ( sMaskingFilename.Match( mmEmail.Value ).Success )
                {
                    repVal = "~";
                }
                e = sMaskingEmail.Replace( e, repVal );
            }

            // As with addresses, the first F3= argument decides whether every F3= value becomes
            // "F3=~" or "F3=MY_EMAIL".
            Regex rmF3 = new Regex( "(?<funcArg3>F3=[^,;]+)", RegexOptions.IgnoreCase );
            Match mmF3 = rmF3.Match( e );
            if ( mmF3.Success )
            {
                string fArg = "MY_EMAIL";
                if ( sMaskingFilename.Match( mmF3.Value ).Success )
                {
                    fArg = "~";
                }
                e = rmF3.Replace( e, "F3=" + fArg );
            }

            return e;
        }
        /// <summary>
        /// Null or empty input gives an empty string. A "users\&lt;name&gt;\" segment and a leading
        /// "~...~" prefix are replaced by fixed text, and with showExtension the original extension
        /// is put back at the end.
        /// </summary>
        public static string RealMaskingFilenames( string str, bool showExtension = true )
        {
            if ( string.IsNullOrEmpty( str ) )
            {
                return string.Empty;
            }
            try
            {
                // check different
                string fileName = Path.GetFileName( str );
                string dirName = Path.GetDirectoryName( str );

                // mask user names
                string realMasked = Regex.Replace( str, @"users\\[^\\]+\\", @"users\zzzwind\", RegexOptions.None, TimeSpan.FromSeconds( 1.5 ) );
                realMasked = Regex.Replace( realMasked, @"^~[^~]*~", @"$/yyyWsdefIJOiuw/", RegexOptions.None, TimeSpan.FromSeconds( 1.5 ) );
                if ( showExtension )
                {
                    string ext = Path.GetExtension( str );
                    if ( !string.IsNullOrEmpty( ext ) )
                    {
                        realMasked = realMasked.Remove( realMasked.Length - ext.Length ) + ext;
                    }
                }

                return realMasked;

            }
            catch
            {
            }
            // Reached on any exception, including a regex timeout; the caller then gets this fixed
            // literal instead of str.
            return "spdpKLspug";
        }

        /// <summary>
        /// First replaces a "Root: 'Mock...)" fragment with ROOT_MASKED. Then only the first
        /// case-sensitive Func[...] match is examined, and if it contains a dot every occurrence of
        /// that exact text is replaced by a bare marker.
        /// </summary>
        public static string MaskingFilenames( string str, bool maskFileName = false )
        {
            Regex rmLvl2 = new Regex( @"Root: 'Mock[^\)]+\)", RegexOptions.IgnoreCase );
            Match mmLvl2 = rmLvl2.Match( str );
            if ( mmLvl2.Success )
            {
                str = rmLvl2.Replace( str, "ROOT_MASKED" );
            }

            Match mmWb = sMaskingFuncWb.Match( str );
            if ( mmWb.Success && mmWb.Value.Contains( "." ) )
            {
                string prefix = mmWb.Value;
                string prefix1 = "Func[";
                if ( prefix.StartsWith( "Info" ) )
                {
                    prefix1 = "Info" + prefix1;
                }
                // The pattern ends with \], so a match always ends in "]"; for "Func[a.b,'h']"
                // prefix1 becomes "Func[]" and that replaces the whole match.
                if ( prefix.EndsWith( "]" ) )
                {
                    prefix1 += "]";
                }
                else if ( prefix.EndsWith( "])" ) )
                {
                    prefix1 += "])";
                }
                return str.Replace( prefix, prefix1 );
            }
            return str;
        }

        /// <summary>
        /// Replaces the current user's profile path, in backslash and forward-slash spelling, with
        /// "~" using case-sensitive String.Replace; e.g. "C:\Users\bob\x.log" becomes "~\x.log" for
        /// that profile. With maskFilenames every sMaskingFilename match also becomes "~", which
        /// includes ordinary words of five or more letters.
        /// </summary>
        static string regExpReplacerOthers( string e, bool maskFilenames )
        {
            string userProfile = System.Environment.GetFolderPath( System.Environment.SpecialFolder.UserProfile );
            string userProfileReversed = userProfile.Replace( '\\', '/' );
            e = e.Replace( userProfile, "~" );
            e = e.Replace( userProfileReversed, "~" );
            if ( maskFilenames )
            {
                e = sMaskingFilename.Replace( e, "~" );
            }
            return e;
        }

        /// <summary>
        /// The four stages run in order unless disableMaskingData is set; filename-like tokens are
        /// kept here because regExpReplacerOthers gets false.
        /// </summary>
        internal static string maskSetupLogStr( string e, bool disableMaskingData )
        {
            if ( !disableMaskingData )
            {
                e = RegExpMaskingF1( e );
                e = RegExpMaskingAll( e );
                e = regExpReplacerOthers( e, false );
                e = MaskingFilenames( e );
            }
            return e;
        }

        /// <summary>
        /// Unlike maskSetupLogStr, this collapses every filename-like token to "~" and skips the
        /// F1, Func, pipe and email stages.
        /// </summary>
        public static string MaskingDataForSetupLog(string str, bool disableMaskingData = false)
        {
            if (!disableMaskingData)
            {
                str = regExpReplacerOthers(str, true);

                str = MaskingDataSetupProperties(str);
            }

            return str;
        }

        /// <summary>
        /// sSetupLogMaskingStr1 rewrites a UNC path starting with \\ not preceded by a word
        /// character, optionally wrapped in double quotes, into single quotes; sSetupLogMaskingStr3
        /// turns "pipe: '_Pipe..." up to the next comma into the pipe name in backticks, dropping
        /// "pipe: '".
        /// </summary>
        public static string MaskingDataSetupProperties(string str)
        {
            str = sSetupLogMaskingStr1.Replace(str, "'$1'");
            str = sSetupLogMaskingStr2.Replace(str, "File '$1'");
            str = sSetupLogMaskingStr3.Replace(str, "`$1`");

            return str;
        }

        #endregion

        /// <summary>
        /// Keeps the newest maxCount files matching the mask and deletes the rest, oldest creation
        /// time first. Argument and directory errors are logged through LogException and not
        /// thrown.
        /// </summary>
        public static void DeleteLogFiles(string pathWithFilemask, int maxCount)
        {
            long nbFilesDeleted;
            GupAutomaticLogger funcLogger = new GupAutomaticLogger();
            try
            {
                // split the directory and the file mask
                string dirLog = System.IO.Path.GetDirectoryName(pathWithFilemask);
                string fileMask = System.IO.Path.GetFileName(pathWithFilemask);
                if(String.IsNullOrEmpty(dirLog))
                {
                    throw new ArgumentException("delete files: the directory of the files must be longer than 0!");
                }
                if (String.IsNullOrEmpty(fileMask))
                {
                    throw new ArgumentException("delete files: the file mask must be longer than 0!");
                }

                // 1st sorting and deleting the oldest - Log Dir And Files...
                DirectoryInfo dInfo = new DirectoryInfo(dirLog);
                FileInfo[] Files0 = dInfo.GetFiles(fileMask);
                // total nb Files
                long totalNbFiles = Files0.Length;
                // Example: 12 matches with maxCount 10 give 2, so the two oldest go; with 8
                // matches the value is -2 and the loop does not run.
                int nbFilesToDelete = (int)(totalNbFiles - maxCount);

                nbFilesDeleted = 0;
                try
                {
                    // Ascending creation time puts the oldest first, so indexes 0 to
                    // nbFilesToDelete - 1 are the ones removed; a failed delete ends the loop
                    // silently, keeping the deletions already done and their count.
                    FileInfo[] Files = Files0.OrderBy(a => a.CreationTimeUtc).ToArray();
                    for ( int iFile = 0; iFile < nbFilesToDelete; iFile++ )
                    {
                        Files[iFile].Delete();
                        nbFilesDeleted++;
                    }
                }
                catch { }
                if ( nbFilesDeleted > 0 )
                {
                    ModuleLog.GetGuplogicLogger().LogString( String.Format( "delete files: at first, the oldest files ({0}) are deleted, just keeping the last {1} ones...", nbFilesDeleted, maxCount ), EGupLogType.LogDebug );
                }
                ModuleLog.GetGuplogicLogger().LogString( String.Format( "delete files: now {0} of initially {1} files deleted.", nbFilesDeleted, totalNbFiles ), EGupLogType.LogDebug );
            }
            catch(Exception e)
            {
                LogException( e );
            }
            finally
            {
                // funcLogger is disposed on every path, including after a logged exception.
                funcLogger.Dispose();
            }
        }

        public static IBasicLogger GetBasicLogger()
        {
            return m_Logger;
        }

        #region ****** Log to File and Debugger ******
        /// <summary>
        /// Allocates the handle once; later calls return the same delegate until StopLogging frees
        /// it, after which a new delegate is created and a delegate handed out earlier is no longer
        /// rooted by this class.
        /// </summary>
        public static GupLogger.LoggerDelegate GetCallBackLoggerDelegate()
        {
            if( !_gcHandleLogger.IsAllocated )
            {
                _gcHandleLogger = GCHandle.Alloc( new GupLogger.LoggerDelegate( GupLogger.CallBackLogger ) );
            }

            if( !_gcHandleLogger.IsAllocated )
            {
                return null;
            }
            return (GupLogger.LoggerDelegate)_gcHandleLogger.Target;
        }

        public static void StartLogging(string fileName)
        {
            m_Logger.StartLogging( fileName );
        }

        /// <summary>
        /// Stops the shared logger before freeing the callback handle; the IsAllocated check means
        /// a second call does not free twice.
        /// </summary>
        public static void StopLogging()
        {
            m_Logger.StopLogging();
            // clean the handle memory.
            if( _gcHandleLogger.IsAllocated )
            {
                _gcHandleLogger.Free();
            }
        }

        // everybody shoudl use GupLogger.LogLevelEnabled(GupLogger.EGupLogType.LogError)...
        public static bool LogLevelEnabled(GupLogger.EGupLogType logType)
        {
            return m_Logger.LogLevelEnabled( logType );
        }

        /// <summary>
        /// Takes raw integers instead of the enums and passes them to the shared logger unchanged.
        /// </summary>
        public static void LogString( string str, int logType, int modifyString )
        {
            m_Logger.LogString( str, logType, modifyString );
        }

        public static void LogStringOnce( string str, EGupLogType logType = EGupLogType.LogFunc, bool disableMaskingData = false, bool showCallStack = false, GupAutomaticLogger usedLogger = null )
        {
            m_Logger.LogStringOnce( str, logType, disableMaskingData, showCallStack, String.Empty, usedLogger );
        }

        /// <summary>
        /// Passes String.Empty as the source name, where ModuleLogger passes its m_ShortName.
        /// </summary>
        public static void LogString( string str, EGupLogType logType = EGupLogType.LogFunc, bool disableMaskingData = false, bool showCallStack = false, GupAutomaticLogger usedLogger = null )
        {
            m_Logger.LogString( str, logType, disableMaskingData, showCallStack, String.Empty, usedLogger );
        }

        /// <summary>
        /// ExceptionIsNonCritical forces the error flag off, so an exception is logged as an error
        /// only when bError is true and it is not marked non-critical. With rethrowException it is
        /// rethrown through ExceptionDispatchInfo, which keeps its original stack trace.
        /// </summary>
        public static void LogException( Exception ex, bool bError = true, bool bInner = false, bool ExceptionIsNonCritical = false, bool rethrowException = false, bool tryZip = false )
        {
            m_Logger.LogException( ex, bError && !ExceptionIsNonCritical, bInner );
            if ( rethrowException )
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture( ex ).Throw();
            }
        }

        public static void SetLogLevel( EGupLogType logLevel )
        {
            m_Logger.SetLogLevel( logLevel, true );
        }

        public static EGupLogType GetLogLevel()
        {
            return m_Logger.GetLogLevel();
        }

        #endregion ****** Log to File and Debugger ******

        /// <summary>
        /// Runs the delegate and returns true only when it threw, after logging the exception,
        /// which is not propagated. Example: a delegate throwing InvalidOperationException gives
        /// true and one log entry; one that completes gives false.
        /// </summary>
        public static bool LogExpressionEX( DelegateExceptionLogger fLogException )
        {
            try
            {
                fLogException();
                return false;
            }
            catch( Exception ex )
            {
                LogException( ex );
            }
            return true;
        }
    }
}
