/*
 * A setting kept elsewhere: reading, writing and the read-only state go through the given
 * functions.
 */
using System;
using Belviren.Tools.Logging;

namespace Belviren.Tools
{
    /// <summary>
    /// Adapts a value kept elsewhere to ISaveableProperty: nothing is stored here, so each read,
    /// write and read-only check calls the current delegates.
    /// </summary>
    public class CustomConfigProperty<T> : ISaveableProperty
    {
        public Func<T> FuncGetValue { get; set; }

        public Action<T> FuncSetValue { get; set; }

        public Func<bool> FuncGetIsReadOnly { get; set; }

        public T Value
        {
            // Without a getter this yields default(T), so HasValue is false for reference types
            // but true for non-nullable value types.
            get { return FuncGetValue != null ? FuncGetValue() : default(T); }
            set { FuncSetValue?.Invoke(value); }
        }

        public bool IsReadOnly
        {
            get { return FuncGetIsReadOnly != null && FuncGetIsReadOnly(); }
        }

        public bool HasValue()
        {
            return Value != null;
        }

        public void SaveValue(object value, string keyPath, bool createKey)
        {
            // The cast throws when value is not exactly a T, e.g. a boxed long given for T int.
            Value = (T)value;
        }

        public void LogProperty(bool onlyChanged)
        {
            GupLogger.LogString(string.Format("{0} = {1}", GetType().Name, Value), GupLogger.EGupLogType.LogAlways);
        }

        public override string ToString()
        {
            return Convert.ToString(Value);
        }

        public static implicit operator T(CustomConfigProperty<T> property)
        {
            return property.Value;
        }
    }
}
