/*
 * Typed registry settings. A value under the policy path (machine first, then user) wins and
 * makes the setting read-only; otherwise the value under the user's key path is used, else the
 * default. A temporary value, while set, hides both. Subclasses convert between the value and
 * the form the registry stores.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Belviren.Tools.Logging;
using Microsoft.Win32;

namespace Belviren.Tools
{
    /// <summary>
    /// Implements typed registry settings that are read through a fixed precedence and written only
    /// to the current user's hive. Value checks a temporary value first, then the policy path
    /// (machine, then user), then the user's key path, and falls back to the default; the result
    /// passes through HandleGettedValue. Writes go through HandleSettingValue into SaveValue.
    /// Subclasses supply the conversion between T and the stored TStore. ISaveableProperty and
    /// ITempValueProperty are the non-generic and temporary-value views of the class.
    /// </summary>
    public interface ISaveableProperty
    {
        bool HasValue();

        void SaveValue(object value, string keyPath, bool createKey);

        void LogProperty(bool onlyChanged);
    }

    public interface ITempValueProperty<T>
    {
        T TemporaryValue { get; set; }

        void ResetTemporaryValue();
    }

    public interface IPropAccessor
    {
        Dictionary<string, ISaveableProperty> PropList { get; }

        string RegPathToConfiguration { get; }

        string RegPathToConfigurationPolicies { get; }

        string RegPathToCurrentConfig { get; }

        string RegPathToCurrentPolicies { get; }
    }

    public abstract class ConfigProperty<T, TStore> : ISaveableProperty, ITempValueProperty<T>
    {
        private readonly string _keyPath;
        private readonly string _keyPathPolicy;
        private readonly string _propertyName;
        private readonly T _defaultValue;
        private readonly RegistryValueKind _valueKind;
        /// <summary>
        /// A separate flag lets a temporary default(T), such as false, still override the registry.
        /// </summary>
        private bool _hasTemporaryValue;
        private T _temporaryValue;

        /// <summary>Options of the next registry read (set by subclasses before reading Value).</summary>
        protected RegistryValueOptions _readRegistryValueOptions = RegistryValueOptions.None;

        protected ConfigProperty(string keyPath, string keyPathPolicy, string propertyName, T defaultValue, RegistryValueKind valueKind)
        {
            _keyPath = keyPath;
            _keyPathPolicy = keyPathPolicy;
            _propertyName = propertyName;
            _defaultValue = defaultValue;
            _valueKind = valueKind;
        }

        /// <summary>Applied to a value before it is stored; may throw to refuse it.</summary>
        public Func<T, T> HandleSettingValue { get; set; }

        /// <summary>Applied to every value read.</summary>
        public Func<T, T> HandleGettedValue { get; set; }

        public string PropertyName
        {
            get { return _propertyName; }
        }

        public T DefaultValue
        {
            get { return _defaultValue; }
        }

        protected abstract T ConvertFromStorage(TStore value);

        protected abstract TStore ConvertToStorage(T value);

        private static string TrimPath(string path)
        {
            return string.IsNullOrEmpty(path) ? path : path.TrimEnd('\\');
        }

        private object ReadValue(RegistryKey root, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            try
            {
                using (RegistryKey key = root.OpenSubKey(TrimPath(path), false))
                {
                    // A missing key or value gives null, the same as no setting.
                    return key == null ? null : key.GetValue(_propertyName, null, _readRegistryValueOptions);
                }
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex, false);
                return null;
            }
        }

        private object ReadPolicyValue()
        {
            // A machine policy wins, and the user policy is read only when the machine has none.
            return ReadValue(Registry.LocalMachine, _keyPathPolicy) ?? ReadValue(Registry.CurrentUser, _keyPathPolicy);
        }

        private bool TryConvert(object stored, out T value)
        {
            value = _defaultValue;
            if (stored == null)
            {
                return false;
            }
            try
            {
                // Values of another type are converted in the invariant culture, so a string "1"
                // stored for an int setting gives 1; failures are logged and treated as no value.
                TStore storage = stored is TStore ? (TStore)stored : (TStore)Convert.ChangeType(stored, typeof(TStore), CultureInfo.InvariantCulture);
                value = ConvertFromStorage(storage);
                return true;
            }
            catch (Exception ex)
            {
                GupLogger.LogString(string.Format("setting {0}: stored value not readable: {1}", _propertyName, ex.Message), GupLogger.EGupLogType.LogError);
                return false;
            }
        }

        /// <summary>True when a policy fixes the value.</summary>
        public virtual bool IsReadOnly
        {
            // Any policy value, even one that fails to convert, makes the setting read-only.
            get { return ReadPolicyValue() != null; }
        }

        public virtual T Value
        {
            get
            {
                T value;
                if (_hasTemporaryValue)
                {
                    value = _temporaryValue;
                }
                else if (!TryConvert(ReadPolicyValue(), out value) && !TryConvert(ReadValue(Registry.CurrentUser, _keyPath), out value))
                {
                    // Reached when neither the policy value nor the user value exists or converts,
                    // so an unconvertible policy value falls through to the user's value first.
                    value = _defaultValue;
                }
                // HandleGettedValue sees every result, including temporary and default values.
                return HandleGettedValue != null ? HandleGettedValue(value) : value;
            }
            set
            {
                // A policy still wins on the next read, and a temporary value still hides the
                // written value until it is reset.
                SaveValue(HandleSettingValue != null ? HandleSettingValue(value) : value, _keyPath, true);
            }
        }

        /// <summary>True when the user's key holds a value or a policy sets one.</summary>
        public bool HasValue()
        {
            return ReadValue(Registry.CurrentUser, _keyPath) != null || ReadPolicyValue() != null;
        }

        /// <summary>Stores value (a T) under keyPath, or the property's own key path when empty.</summary>
        public void SaveValue(object value, string keyPath, bool createKey)
        {
            // Every write goes to HKEY_CURRENT_USER, and a non-empty keyPath overrides the
            // property's own path.
            string path = TrimPath(string.IsNullOrEmpty(keyPath) ? _keyPath : keyPath);
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidOperationException(string.Format("setting {0} has no key path to store to", _propertyName));
            }
            using (RegistryKey key = createKey ? Registry.CurrentUser.CreateSubKey(path) : Registry.CurrentUser.OpenSubKey(path, true))
            {
                if (key == null)
                {
                    // Without createKey, a missing key makes the save a silent no-op.
                    return;
                }
                if (value == null)
                {
                    // Null removes the value, so reads fall back to the policy or the default; a
                    // value that is already missing is not an error.
                    key.DeleteValue(_propertyName, false);
                    return;
                }
                key.SetValue(_propertyName, ConvertToStorage((T)value), _valueKind);
            }
        }

        public void LogProperty(bool onlyChanged)
        {
            T value = Value;
            if (onlyChanged && Equals(value, _defaultValue))
            {
                return;
            }
            // The {2} placeholder formats this through ToString, which reads Value again, and
            // settings fixed by a policy are marked.
            GupLogger.LogString(string.Format("{0}{1} = {2}{3}", _keyPath, _propertyName, this, IsReadOnly ? " (policy)" : string.Empty), GupLogger.EGupLogType.LogAlways);
        }

        public T TemporaryValue
        {
            get { return _temporaryValue; }
            set
            {
                _temporaryValue = value;
                _hasTemporaryValue = true;
            }
        }

        public void ResetTemporaryValue()
        {
            _hasTemporaryValue = false;
            _temporaryValue = default(T);
        }

        public override string ToString()
        {
            return Convert.ToString(Value, CultureInfo.InvariantCulture);
        }

        public static implicit operator T(ConfigProperty<T, TStore> property)
        {
            // Lets a property be used wherever a T is expected; each use reads the registry again
            // unless a temporary value is set.
            return property.Value;
        }
    }
}
