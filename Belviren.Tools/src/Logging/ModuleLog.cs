/*
 * Keeps one ModuleLogger per name for the whole process, created on first request and returned
 * unchanged afterwards. A new logger receives the current LoggingPathMask and RegPath and then
 * reads its registry settings, so both properties must be set before a module's first
 * GetModuleLogger call; later changes do not reach loggers already created.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using static Belviren.Tools.Logging.GupLogger;

namespace Belviren.Tools.Logging
{
    public class ModuleLog
    {
        static string _RegPath;
        static string _LoggingPathMask;
        static ModuleLog _obj;
        private ModuleLog() { }
        static Dictionary<string, ModuleLogger> m_loggers = new Dictionary<string, ModuleLogger>();

        #region ********* Properties *********
        public static string RegPath
        {
            get
            {
                return _RegPath;
            }

            set
            {
                // The setter appends "\Logging", so the getter returns more than was set: setting
                // "Software\App" reads back "Software\App\Logging", and writing that back appends
                // a second "\Logging".
                _RegPath = value + "\\Logging";
            }
        }

        public static string LoggingPathMask
        {
            get
            {
                return _LoggingPathMask;
            }

            set
            {
                _LoggingPathMask = value;
            }
        }

        public static ModuleLog Instance
        {
            get
            {
                if( _obj == null )
                {
                    _obj = new ModuleLog();
                }
                return _obj;
            }
        }
        #endregion ********* Properties *********

        /// <summary>
        /// Gets the gup module logger.
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="groupName"></param>
        /// <param name="shortName"></param>
        /// <returns></returns>
        public static ModuleLogger GetModuleLogger( string moduleName, string groupName = "", string shortName = "" )
        {
            if( string.IsNullOrEmpty( moduleName ) )
            {
                throw new ArgumentNullException( "moduleName" );
            }
            // The key joins module and group with a dot; e.g. ("guplogic", "Process") gives
            // "guplogic.Process" with short name "Process". Without a group the key is the module
            // name and the short name its last dot-separated part.
            string regGupFullPath = moduleName;
            if(!string.IsNullOrEmpty(groupName))
            {
                regGupFullPath = regGupFullPath + "." + groupName;
            }
            if( !m_loggers.ContainsKey( regGupFullPath ) )
            {
                // handle empty ShortName...
                if(string.IsNullOrEmpty(shortName))
                {
                    shortName = regGupFullPath.Split('.').Last();
                }
                // The path mask and registry path must be set before InitLogSettings reads the
                // registry.
                m_loggers[regGupFullPath] = new ModuleLogger( regGupFullPath, shortName );

                m_loggers[regGupFullPath].SetLoggingPathMask( LoggingPathMask );
                m_loggers[regGupFullPath].SetRegPath( _RegPath );
                m_loggers[regGupFullPath].InitLogSettings();

            }
            return m_loggers[regGupFullPath];
        }

        /// <summary>
        /// Gets the guplogic logger.
        /// </summary>
        /// <returns></returns>
        internal static ModuleLogger GetGuplogicLogger()
        {
            return GetModuleLogger( "guplogic", "Process" );
        }
    }
}
