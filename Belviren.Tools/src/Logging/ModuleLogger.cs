/*
 * Per-module logger whose settings come from the current-user registry key RegPath\moduleName:
 * LogLevel and LogStart, which InitLogSettings creates as 3 (LogError) and 0 when missing. By
 * default it writes through GupLogger's shared GupFastLogger; when LogStart is 1 it gets its own
 * GupFastLogger writing to a file named from the path mask. Each log call first switches the fast
 * logger to the module's registry level, writes only if LogCategoriesEnabled allows it, and
 * restores the previous level in finally. SetLoggingPathMask and SetRegPath must run before
 * InitLogSettings.
 */
using System;
using System.IO;
using System.Management;
using static Belviren.Tools.Logging.GupLogger;
using Belviren.Tools.Logging;
using Microsoft.Win32;

namespace Belviren.Tools.Logging
{
    public class ModuleLogger : IBasicLogger
    {
        /// <summary>
        /// Matches the LogLevel value setDefaultLoggingInternal writes; GupLogger's constant of the
        /// same name is LogFunc.
        /// </summary>
        public const EGupLogType cDefaultLogType = EGupLogType.LogError;
        public const string cLogLevelEx = "LogLevelEx";
        public const string cLogToExtraFile = "LogToExtraFile";
        private string m_LogRegPath;
        private string m_ModuleName;
        private string m_ShortName;
        private string m_LoggingPathMask;
        private GupFastLogger _fastLogger = null;
        /// <summary>
        /// Cache of the combined registry path; SetRegPath clears it so the next
        /// getModuleRegGupPath rebuilds it.
        /// </summary>
        private string m_LogRegGupPath;

        public ModuleLogger(string moduleName, string shortName = "")
        {
            this.m_LogRegPath = string.Empty;
            this.m_ModuleName = moduleName;
            this.m_ShortName = string.IsNullOrEmpty(shortName) ? moduleName : shortName;
            // Starts on the shared logger, which InitLogSettings may replace with a private one;
            // the cast requires GetBasicLogger to return a GupFastLogger.
            setFastLogger((GupFastLogger)GupLogger.GetBasicLogger());
        }

        internal void SetRegPath(string logRegPath)
        {
            this.m_LogRegPath = logRegPath;
            // reset GupPath
            this.m_LogRegGupPath = string.Empty;

        }
        internal void SetLoggingPathMask( string LoggingPathMask )
        {
            this.m_LoggingPathMask = LoggingPathMask;
        }

        string logPath()
        {
            return this.m_LoggingPathMask;
        }

        internal GupFastLogger m_Logger()
        {
            return this._fastLogger;
        }

        void setFastLogger( GupFastLogger theLogger )
        {
            this._fastLogger = theLogger;
        }
        
        /// <summary>
        /// Returns LogError when there is no LogLevel value. The value is parsed through its string
        /// form, so a DWORD 6 reads as LogFunc and 60 as Debug; text that is neither a number nor a
        /// member name falls back to LogFunc.
        /// </summary>
        internal EGupLogType getModuleLogLevelInternal()
        {
            EGupLogType iLoggingLevel = EGupLogType.LogError;

            object ok= GupRegistry.GetCurUserKeyVal( getModuleRegGupPath(), "LogLevel", RegistryValueOptions.None );
            if( ok != null )
            {
                if( !Enum.TryParse( ok.ToString(), out iLoggingLevel ) )
                {
                    // fallback here
                    iLoggingLevel = EGupLogType.LogFunc;
                }
            }
            return iLoggingLevel;
        }
        /// <summary>
        /// Writes LogLevel = 3 (LogError) and LogStart = 0 only where they are missing, so existing
        /// settings stay; without a registry path it does nothing.
        /// </summary>
        private void setDefaultLoggingInternal()
        {
            if(String.IsNullOrEmpty(getModuleRegGupPath()))
            {
                return;
            }
            if(!GupRegistry.UserKeyExists(getModuleRegGupPath(), "LogLevel"))
            {
                GupRegistry.SetCurUserKey(getModuleRegGupPath(), "LogLevel", (int)EGupLogType.LogError);
            }
            if(!GupRegistry.UserKeyExists(getModuleRegGupPath(), "LogStart"))
            {
                GupRegistry.SetCurUserKey(getModuleRegGupPath(), "LogStart", 0);
            }
        }

        private string getModuleRegGupPath()
        {
            // Example: RegPath "Software\App\Logging" and module "guplogic.Process" give
            // "Software\App\Logging\guplogic.Process". While either part is empty the cache stays
            // empty and is retried on the next call.
            if( string.IsNullOrEmpty(m_LogRegGupPath) && bothPathsValid() ) 
            {
                m_LogRegGupPath = Path.Combine( m_LogRegPath, m_ModuleName );
            }
            return m_LogRegGupPath;
        }
        private bool bothPathsValid()
        {
            return ( !string.IsNullOrEmpty( m_LogRegPath ) && ( !string.IsNullOrEmpty( m_ModuleName ) ) );
        }

        /// <summary>
        /// Needs both paths and a LogLevel stored as an int above 0, so a string value or 0
        /// disables the module. Base levels below LogDebug (Always, Fatal, Error) then pass; the
        /// rest go to the fast logger's own check, which increaseLogging has just set to the module
        /// level. Registry errors give false.
        /// </summary>
        internal bool LogCategoriesEnabled(EGupLogType logType)
        {
            try
            {
                if(bothPathsValid())
                {
                     object ok = GupRegistry.GetCurUserKeyVal(getModuleRegGupPath(), "LogLevel", RegistryValueOptions.None);
                     if((ok as int?).HasValue && (int)ok > 0)
                    { 
                        if( (int)GupFastLogger.BaseLevel( logType ) < ( int )EGupLogType.LogDebug)
                        {
                            return true;
                        }
                        if(this.m_Logger() != null)
                        {
                            return m_Logger().LogLevelEnabled( logType );
                        }
                    }
                }
            } catch
            {

            }
            return false;
        }

        /// <summary>
        /// to call after registry path is defined.
        /// </summary>
        internal void InitLogSettings()
        {
            // Does nothing until both paths are set; errors are logged through this logger's own
            // LogException and not thrown.
            if( bothPathsValid() )
            {
                try
                {
                    // do not use external trace at all - create value in registry and disable it.
                    setDefaultLoggingInternal();

                    object ok = GupRegistry.GetCurUserKeyVal(getModuleRegGupPath(), "LogStart", RegistryValueOptions.None);
                    // The (int) cast needs a DWORD, and a string value throws here and is caught
                    // below. With LogStart 1 the module gets a private GupFastLogger at its
                    // registry level, writing to String.Format(mask, module + ".debug.log"); e.g.
                    // mask "C:\logs\{0}" gives "C:\logs\guplogic.Process.debug.log".
                    if( ok != null && ( int )ok == 1 )
                    {
                        setFastLogger( new GupFastLogger() );
                        m_Logger().SetLogLevel( getModuleLogLevelInternal(), true );
                        m_Logger().StartLogging(String.Format(logPath(), m_ModuleName + ".debug.log"));
                    }
                }
                catch( Exception ex )
                {
                    LogException( ex );
                }
            }
        }

        /// <summary>
        /// Returns None and changes nothing when the current level already equals the module level
        /// or is LogTime (7) or above. Otherwise it sets the module level, higher or lower, and
        /// returns the old one for the caller to restore; e.g. current LogError (3) and module
        /// LogFunc (6) set 6 and return 3.
        /// </summary>
        EGupLogType increaseLogging()
        {
            EGupLogType curLogLevel = m_Logger().GetLogLevel();
            if( getModuleLogLevelInternal() == curLogLevel ||  ( int )curLogLevel >= (int)EGupLogType.LogTime )
            {
                return EGupLogType.None;
            }
            m_Logger().SetLogLevel( getModuleLogLevelInternal(), false );
            return curLogLevel;
        }
        /// <summary>
        /// Passes m_ShortName as the source name; the finally restores the level even if logging
        /// throws.
        /// </summary>
        public void LogString( string str, EGupLogType logType = EGupLogType.LogDebug, bool disableMaskingData = false, bool showCallStack = false, GupAutomaticLogger usedLogger = null )
        {
            EGupLogType prevLogLevel = increaseLogging();
            try
            {
                if( LogCategoriesEnabled( logType ) )
                {
                    this.m_Logger().LogString( str, logType, disableMaskingData, showCallStack,  m_ShortName, usedLogger );
                }
            }
            finally
            {
                if( prevLogLevel != EGupLogType.None )
                {
                    this.m_Logger().SetLogLevel( prevLogLevel, true );
                }
            }
        }


        public void LogStringOnce( string str, EGupLogType logType = EGupLogType.LogError, bool disableMaskingData = false, bool showCallStack = false, GupAutomaticLogger usedLogger = null )
        {
            EGupLogType prevLogLevel = increaseLogging();
            try
            {
                if( LogCategoriesEnabled( logType ) )
                {
                    this.m_Logger().LogStringOnce( str, logType, disableMaskingData, showCallStack, m_ShortName, usedLogger );
                }
            }
            finally
            {
                if( prevLogLevel != EGupLogType.None )
                {
                    this.m_Logger().SetLogLevel( prevLogLevel, true );
                }
            }
        }

        /// <summary>
        /// Not gated by LogCategoriesEnabled, so exceptions reach the fast logger whatever the
        /// module's LogLevel; only the temporary level switch applies.
        /// </summary>
        public void LogException( Exception ex, bool bError = true, bool bInner = false )
        {
            EGupLogType prevLogLevel = increaseLogging();
            try
            {
                this.m_Logger().LogException( ex, bError, bInner );
            }
            finally
            {
                if( prevLogLevel != EGupLogType.None )
                {
                    this.m_Logger().SetLogLevel( prevLogLevel, true );
                }
            }

        }
        /// <summary>
        /// Logs a formatted event line.
        /// </summary>
        /// <param name="ev"></param>
        /// <param name="data"></param>
        /// <param name="info"></param>
        /// <param name="time"></param>
        public void LogString(string ev, string data, string info = "", long time = -1, EGupLogType logType = EGupLogType.LogDebug)
        {
            EGupLogType prevLogLevel = increaseLogging();
            try
            {
                if( LogCategoriesEnabled( logType ) )
                {
                    string evStr = LogCommon.FormatLog( ev, data, info, time );
                    m_Logger().LogString( evStr, logType, false, false, m_ShortName );
                }
            }finally
            {
                if( prevLogLevel != EGupLogType.None )
                {
                    this.m_Logger().SetLogLevel( prevLogLevel, true );
                }
            }
        }

        /// <summary>
        /// The IBasicLogger methods map to levels: LogNormal to LogDebug, LogDetail to LogFunc, and
        /// LogAlways and LogError to themselves.
        /// </summary>
        public void LogNormal(string msg)
        {
            LogString(msg, EGupLogType.LogDebug);
        }
        public void LogAlways(string msg)
        {
            LogString( msg, EGupLogType.LogAlways );
        }
        public void LogDetail(string msg)
        {
            LogString( msg, EGupLogType.LogFunc );
        }
        public void LogError(string msg)
        {
            LogString( msg, EGupLogType.LogError );
        }
        /// <summary>
        /// Logs as an error, without the inner flag.
        /// </summary>
        public void LogException( Exception ex )
        {
            LogException( ex, true);
        }
    }
}
