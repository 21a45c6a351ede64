/*
 * Converts the main window's column settings between a list of ColumnSetting objects and a string
 * array, which is the storage type given to ConfigProperty. Each setting becomes one ToString
 * line. The constructor passes RegistryValueKind.MultiString, the registry value type that holds
 * an array of strings.
 */
using System.Collections.Generic;
using Belviren.Tools;
using Microsoft.Win32;


namespace Belviren.KeyManagement
{
    /// <summary>
    /// This class handles the column settings of MainWindow
    /// </summary>
    public class ColumnSettingsConfigProperty : ConfigProperty<List<ColumnSetting>, string[]>
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="keyPath"></param>
        /// <param name="keyPathPolicy"></param>
        /// <param name="propertyName"></param>
        public ColumnSettingsConfigProperty( string keyPath, string keyPathPolicy, string propertyName)
            : base(keyPath, keyPathPolicy, propertyName, null, RegistryValueKind.MultiString) { }
        #endregion

        #region Methods
        /// <summary>
        /// This method converts a string array to a list of ColumnSettings.
        /// </summary>
        /// <param name="value">String array of column settings.</param>
        /// <returns>List of column settings.</returns>
        protected override List<ColumnSetting> ConvertFromStorage(string[] value)
        {
            List<ColumnSetting> colSettingsList = new List<ColumnSetting>();

            if (value == null)
            {
                // A missing stored value gives an empty list rather than null, so callers can
                // iterate without a check.
                return colSettingsList;
            }

            foreach (string column in value)
            {
                // Each entry goes through the parsing constructor in stored order; one malformed
                // entry throws and no list is returned.
                colSettingsList.Add(new ColumnSetting(column));
            }
            return colSettingsList;
        }

         /// <summary>
         /// This method converts a list of column settings to string array.
         /// </summary>
         /// <param name="value">List of column settings.</param>
         /// <returns>String array of column settings.</returns>
        protected override string[] ConvertToStorage(List<ColumnSetting> value)
        {
            // The array has the list's length and order, so storage slot i holds setting i; a null
            // list throws at value.Count.
            string[] configString = new string[value.Count];
            for (int i=0; i< value.Count; i++)
            {
                configString[i] = value[i].ToString();
            }
            return configString;
        }
        #endregion
    }
}
