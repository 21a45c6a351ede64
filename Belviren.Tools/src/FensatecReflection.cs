using System;
using System.Reflection;

namespace Belviren.Tools
{
    public class FensatecReflection
    {
        /// <summary>
        /// Get the value of a property with a specific name of a class instance
        /// </summary>
        public static T GetProperty<T>(object obj, string propertyName, T defValue = default, bool logException = true, bool forceException = false)
        {
            try
            {
                if (obj is null) { throw new ArgumentNullException("GetProperty(obj is null)"); }
                return (T)obj.GetType().InvokeMember(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, obj, null);
            }
            catch (Exception e)
            {
                if (forceException) { throw; }
                if (logException) { Logging.FensatecLogger.LogException(e, true); }
            }
            return defValue;
        }

        /// <summary>
        /// Set the value of a property with a specific name of a class instance
        /// </summary>
        public static bool SetProperty<T>(object obj, string propertyName, T val = default, bool logException = true, bool forceException = false)
        {
            try
            {
                if (obj != null)
                {
                    obj.GetType().InvokeMember(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty, System.Type.DefaultBinder, obj, new object[] { val });
                    return true;
                }
            }
            catch (Exception e)
            {
                if (forceException) { throw; }
                if (logException) { Logging.FensatecLogger.LogException(e, true); }
            }
            return false;
        }
    }
}
