/*
 * FensatecLogger is GupLogger under its second name. Its log type names reach the same
 * GupLogger.EGupLogType values and convert to them wherever a logger takes a log type.
 */
namespace Belviren.Tools.Logging
{
    public class FensatecLogger : GupLogger
    {
        /// <summary>
        /// The constructor is private, so the named static fields below are the only values built
        /// from a log type, each wrapping the GupLogger type of the same name.
        /// </summary>
        public struct EFensatecLogType
        {
            private readonly EGupLogType _type;

            private EFensatecLogType(EGupLogType type)
            {
                _type = type;
            }

            public static readonly EFensatecLogType Debug = new EFensatecLogType(EGupLogType.Debug);
            public static readonly EFensatecLogType Warning = new EFensatecLogType(EGupLogType.Warning);
            public static readonly EFensatecLogType Warn = new EFensatecLogType(EGupLogType.Warn);
            public static readonly EFensatecLogType Notice = new EFensatecLogType(EGupLogType.Notice);
            public static readonly EFensatecLogType Normal = new EFensatecLogType(EGupLogType.Normal);
            public static readonly EFensatecLogType Detail = new EFensatecLogType(EGupLogType.Detail);
            public static readonly EFensatecLogType Error = new EFensatecLogType(EGupLogType.Error);
            public static readonly EFensatecLogType LogFunc = new EFensatecLogType(EGupLogType.LogFunc);
            public static readonly EFensatecLogType LogError = new EFensatecLogType(EGupLogType.LogError);
            public static readonly EFensatecLogType LogDebug = new EFensatecLogType(EGupLogType.LogDebug);

            /// <summary>
            /// Lets any EFensatecLogType be passed where an EGupLogType is expected, without an
            /// explicit cast.
            /// </summary>
            public static implicit operator EGupLogType(EFensatecLogType type)
            {
                return type._type;
            }

            public override string ToString()
            {
                // Returns the wrapped enum's name, so formatting one gives the same text as the
                // GupLogger type it wraps, for example Warning.
                return _type.ToString();
            }
        }
    }
}
