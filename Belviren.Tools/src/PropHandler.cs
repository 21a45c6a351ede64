/*
 * Caches ISaveableProperty objects in a caller-owned dictionary keyed by registry path plus
 * property name, creating each one by reflection on first request. GetPropObjConfPath and
 * GetPropObjRootPath build the value path and the policy path from an IPropAccessor and pass them
 * to GetPropObj, which creates the object, optionally seeds it and returns the cached instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Belviren.Tools
{
    public static class PropHandler
    {
        private static object[] GetObjectRefs<T>(string regRefKeyPath, string regPolicyKeyPath, string key, object defaultValue) where T : class, ISaveableProperty
        {
            // Starts from the parameter defaults of T's first constructor, so that constructor
            // must take value path, policy path and key name first and the default value fourth.
            var toGet = typeof(T).GetConstructors()[0].GetParameters().Select(x => x.DefaultValue).ToArray();
            toGet[0] = regRefKeyPath;
            toGet[1] = regPolicyKeyPath;
            toGet[2] = key;
            if (defaultValue != null) { toGet[3] = defaultValue; }
            return toGet;
        }

        public static T GetPropObj<T>(Dictionary<string, ISaveableProperty> propList,
            string regPath,
            string regPolicyPath,
            string propertyName,
            object defaultValue = null,
            bool createKey = false) where T : class, ISaveableProperty
        {
            if (string.IsNullOrEmpty(regPath)) { throw new ArgumentException("regPath must not be empty or null!"); }
            if (string.IsNullOrEmpty(propertyName)) { throw new ArgumentException("propertyName must not be empty or null!"); }

            // The cache key joins path and name directly: "Software\\X\\" + "Mode" gives
            // "Software\\X\\Mode", which relies on the trailing backslash CombinePath adds.
            var key = regPath + propertyName;

            if (!propList.ContainsKey(key))
            {
                propList[key] = (ISaveableProperty)Activator.CreateInstance(typeof(T), GetObjectRefs<T>(regPath, regPolicyPath, propertyName, defaultValue));
            }

            // Writes defaultValue only on request and only when no value exists yet; an existing
            // value is never overwritten here.
            if (createKey && !propList[key].HasValue())
            {
                propList[key].SaveValue(defaultValue, string.Empty, true);
            }
            // Yields null if the object cached under this key is not a T.
            return propList[key] as T;
        }

        public static T GetPropertyObject<T>(Dictionary<string, ISaveableProperty> propList, string propertyName, T propertyObject) where T : class, ISaveableProperty
        {
            // A non-null propertyObject always replaces the cached entry; a null one is stored
            // only when nothing is cached yet, and the call then returns null.
            if (!propList.ContainsKey(propertyName) || propertyObject != null)
            {
                propList[propertyName] = propertyObject;
            }
            return propList[propertyName] as T;
        }

        public static string CombinePath(string rootPath, string additionalPath)
        {
            // Ensures a trailing backslash, so CombinePath("Software\\A", "Sub") returns
            // "Software\\A\\Sub\\" and a name can be appended directly.
            var combined = Path.Combine(rootPath, additionalPath);
            if (!combined.EndsWith("\\")) combined += "\\";
            return combined;
        }

        public static T GetPropObjConfPath<T>(IPropAccessor confInstance, string propertyName, string propertyPath = "", object defaultValue = null, bool createKey = false) where T : class, ISaveableProperty
        {
            return GetPropObj<T>(confInstance.PropList, CombinePath(confInstance.RegPathToConfiguration, propertyPath), CombinePath(confInstance.RegPathToConfigurationPolicies, propertyPath), propertyName, defaultValue, createKey);
        }

        public static T GetPropObjRootPath<T>(IPropAccessor confInstance, string propertyName, string propertyPath = "", object defaultValue = null, bool createKey = false) where T : class, ISaveableProperty
        {
            return GetPropObj<T>(confInstance.PropList, CombinePath(confInstance.RegPathToCurrentConfig, propertyPath), CombinePath(confInstance.RegPathToCurrentPolicies, propertyPath), propertyName, defaultValue, createKey);
        }
    }
}
