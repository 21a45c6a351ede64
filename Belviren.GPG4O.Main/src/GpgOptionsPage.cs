/*
 * Loads global add-in settings and the per-module log levels into the page's controls, and writes
 * them back when SaveSettings is called. The constructor copies each global setting from
 * Environment.Config into a control and disables any control whose setting is read-only.
 * SaveSettings writes back only the writable settings, then calls CloseReg. A grid lists one row
 * per registry subkey under ModuleLog.RegPath. Each row holds a UI log level in a combo column,
 * the matching config log level in the next column, and a visibility flag. The two conversion
 * methods map between the config log types and the four UI levels.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows.Forms;
using Belviren.GPG4O.Main.ConfigDialog;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Environment = Belviren.GPG4O.Main.Environment;

/// <summary>
///     Represents the extra settings page.
/// </summary>
internal sealed partial class GpgOptionsPage
    : ConfigPage
{
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the GpgOptionsPage class.
    /// </summary>
    internal GpgOptionsPage()
        : base()
    {
        // The designer controls and the grid columns must exist before the grid column is looked
        // up and the checkboxes are filled.
        InitializeComponent();
        // The grid gets its combo data source and its registry rows here, so the rows are loaded
        // once, when the page is built.
        InitializeRegUserComboBox(GpgDatagrid.Columns["GpgDatagridCombo"] as DataGridViewComboBoxColumn);
        Title = AppResources.ExtraSettingsPageTitle();

        // Each control is disabled when its setting is read-only, and SaveSettings skips read-only
        // settings, so a locked value is never overwritten.
        checkBoxAlwaysTrustEmailKeys.Enabled =
            // ReSharper disable once PossibleInvalidOperationException
            // ReSharper disable once PossibleNullReferenceException
            !Environment.Config.OpenPGP_AlwaysTrustKeys.IsReadOnly;
        // ReSharper disable once AssignNullToNotNullAttribute
        checkBoxAlwaysTrustEmailKeys.Checked = Environment.Config.OpenPGP_AlwaysTrustKeys.Value;

        checkBoxShowSoonExpiringKeys.Enabled =
            !Environment.Config.DetectSoonExpiringKeypairs.IsReadOnly;
        checkBoxShowSoonExpiringKeys.Checked = Environment.Config.DetectSoonExpiringKeypairs.Value;

        checkBoxHideGPGheaders.Enabled = !Environment.Config.OpenPGP_HideGnuPGHeaders.IsReadOnly;
        // The checkbox shows the inverse of the stored value, and SaveSettings inverts it again,
        // so a stored true appears unchecked and saves back as true.
        checkBoxHideGPGheaders.Checked = !Environment.Config.OpenPGP_HideGnuPGHeaders.Value;

        checkBoxEnsureExchSignature.Enabled = !Environment.Config.ExSignatureCheck.IsReadOnly;
        checkBoxEnsureExchSignature.Checked = Environment.Config.ExSignatureCheck.Value;

        // AutoExport settings
        textBoxBasicKeyServer.Enabled = LicenseManager.IsFeatureAvailable(LicenseManager.E_LicenseFeature.AutoExportAllowed) && !Environment.Config.KeyServerForAutoExport.IsReadOnly;
        // The text is saved back trimmed whenever the setting is writable.
        textBoxBasicKeyServer.Text = (string)Environment.Config.KeyServerForAutoExport;

        // Log settings
        GupLogger.EGupLogType e_actualLogLevel;
        // Enum.TryParse accepts any numeric string, even one with no named member, so an unknown
        // stored number still parses; SettingsLogTypeFromConfig then maps it to Warning.
        if (!Enum.TryParse(Environment.Config.LogLevel.Value.ToString(), out e_actualLogLevel))
        {
            e_actualLogLevel = GupLogger.EGupLogType.Warning;
        }
        // The cast assumes the UI enum's numeric values follow the combo's item order, which is
        // None, Error, Warning, Information, the same order used in InitializeRegUserComboBox.
        comboBoxLoglevel.SelectedIndex = (int)SettingsLogTypeFromConfig(e_actualLogLevel);
        comboBoxLoglevel.Enabled = !Environment.Config.LogLevel.IsReadOnly;

        // The page starts out valid, and no code in this class sets it invalid.
        SetValid(true);
        isValidated = true;
    }

    #endregion

    #region Form sub-routines
    
    /// <summary>
    /// Saves the settings
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1807:AvoidUnnecessaryStringCreation")]
    internal void SaveSettings()
    {
        if (!Environment.Config.OpenPGP_AlwaysTrustKeys.IsReadOnly)
        {
            Environment.Config.OpenPGP_AlwaysTrustKeys.Value = checkBoxAlwaysTrustEmailKeys.Checked;
        }

        if (!Environment.Config.DetectSoonExpiringKeypairs.IsReadOnly)
        {
            Environment.Config.DetectSoonExpiringKeypairs.Value = checkBoxShowSoonExpiringKeys.Checked;
        }

        if (!Environment.Config.OpenPGP_HideGnuPGHeaders.IsReadOnly)
        {
            // The value is inverted to match the inverted display set up in the constructor.
            Environment.Config.OpenPGP_HideGnuPGHeaders.Value = !checkBoxHideGPGheaders.Checked;
        }

        if (!Environment.Config.ExSignatureCheck.IsReadOnly)
        {
            Environment.Config.ExSignatureCheck.Value = checkBoxEnsureExchSignature.Checked;
        }

        if (!Environment.Config.KeyServerForAutoExport.IsReadOnly)
        {
            Environment.Config.KeyServerForAutoExport.Value = textBoxBasicKeyServer.Text.Trim();
        }

        if (!Environment.Config.LogLevel.IsReadOnly)
        {
            var e_newLogType = ConfigLogTypeFromSettings((GupLogger.EGupLogTypeSettings)comboBoxLoglevel.SelectedIndex);
            // The new level takes effect in the running logger at once, not only after it is
            // persisted.
            GupLogger.SetLogLevel(e_newLogType);
            Environment.Config.LogLevel.Value = (int)e_newLogType;
        }

        // The per-module grid rows are written to the registry after the global settings, whether
        // or not any row changed.
        CloseReg(ModuleLog.RegPath);
    }

    #endregion

    #region Log type conversions

    /// <summary>
    ///     Converts a loglevel used in config to a loglevel for the ui
    /// </summary>
    /// <param name="loglevel"></param>
    /// <returns></returns>
    private static GupLogger.EGupLogTypeSettings SettingsLogTypeFromConfig(GupLogger.EGupLogType loglevel)
    {
        // Several config types collapse into one UI level, so this mapping loses detail. For
        // example, Debug shows as Information and is later saved back as Information. Any value
        // not listed, including undefined numbers, keeps the Warning default.
        using (new GupAutomaticLogger())
        {
            var eSettingsLogType = GupLogger.EGupLogTypeSettings.Warning;

            switch (loglevel)
            {
                case GupLogger.EGupLogType.None:
                {
                    eSettingsLogType = GupLogger.EGupLogTypeSettings.None;
                    break;
                }
                case GupLogger.EGupLogType.Fatal:
                case GupLogger.EGupLogType.Quiet:
                case GupLogger.EGupLogType.Error:
                {
                    eSettingsLogType = GupLogger.EGupLogTypeSettings.Error;
                    break;
                }
                case GupLogger.EGupLogType.Warning:
                case GupLogger.EGupLogType.Severe:
                case GupLogger.EGupLogType.Gpg:
                {
                    eSettingsLogType = GupLogger.EGupLogTypeSettings.Warning;
                    break;
                }
                case GupLogger.EGupLogType.Information:
                case GupLogger.EGupLogType.Debug:
                {
                    eSettingsLogType = GupLogger.EGupLogTypeSettings.Information;
                    break;
                }
            }
            return eSettingsLogType;
        }
    }

    /// <summary>
    ///     Converts a loglevel used in the ui to a loglevel for the config
    /// </summary>
    /// <param name="loglevelsettings"></param>
    /// <returns></returns>
    private static GupLogger.EGupLogType ConfigLogTypeFromSettings(GupLogger.EGupLogTypeSettings loglevelsettings)
    {
        using (new GupAutomaticLogger())
        {
            // Each UI level maps back to a single config type, and anything unmatched falls back
            // to Warning.
            var eLogType = GupLogger.EGupLogType.Warning;

            switch (loglevelsettings)
            {
                case GupLogger.EGupLogTypeSettings.None:
                {
                    eLogType = GupLogger.EGupLogType.None;
                    break;
                }
                case GupLogger.EGupLogTypeSettings.Error:
                {
                    eLogType = GupLogger.EGupLogType.Error;
                    break;
                }
                case GupLogger.EGupLogTypeSettings.Warning:
                {
                    eLogType = GupLogger.EGupLogType.Warning;
                    break;
                }
                case GupLogger.EGupLogTypeSettings.Information:
                {
                    eLogType = GupLogger.EGupLogType.Information;
                    break;
                }
            }
            return eLogType;
        }
    }

    /// <summary>
    ///     Autoadjusts the loglevel
    /// </summary>
    /// <param name="e"></param>
    private void DataGridEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
        // Column 1 is the GpgDatagridCombo column. The grid reuses its editing control between
        // edits, so the handler is removed before it is added to keep exactly one subscription.
        if (GpgDatagrid.CurrentCell.ColumnIndex == 1 && e.Control is ComboBox)
        {
            var comboBoxRegUserLogType = e.Control as ComboBox;

            // ensure no duplicate event handlers
            // ReSharper disable once PossibleNullReferenceException
            comboBoxRegUserLogType.SelectedIndexChanged -= RegUserLogTypeSelectedIndexChanged;
            comboBoxRegUserLogType.SelectedIndexChanged += RegUserLogTypeSelectedIndexChanged;

        }
    }


    /// <summary>
    ///     Automatically changes the log type in the next colum alongside the specified logname
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void RegUserLogTypeSelectedIndexChanged(object sender, EventArgs e)
    {
        // The combo items are LogLevel objects, so the selected item's LogType is converted. The
        // result goes into the cell one column to the right, GpgDatagridInput, which CloseReg
        // later writes as the module's LogLevel.
        var currCell = GpgDatagrid.CurrentCellAddress;
        var gpglogeditingcontroltextbox = sender as DataGridViewComboBoxEditingControl;
        if (gpglogeditingcontroltextbox.SelectedItem != null)
        {
            // ReSharper disable PossibleNullReferenceException
            // ReSharper disable once AccessToModifiedClosure
            GpgDatagrid.Rows[currCell.Y].Cells[currCell.X + 1].Value = ConfigLogTypeFromSettings(
                (gpglogeditingcontroltextbox.SelectedItem as LogLevel).LogType);
            // ReSharper restore PossibleNullReferenceException
        }
    }

    /// <summary>
    ///     Represents a loglevel used in the comboboxes
    /// </summary>
    public class LogLevel
    {
        /// <summary>
        /// Shown in the grid's combo cells through DisplayMember.
        /// </summary>
        public string LogName { get; set; }
        /// <summary>
        /// Through ValueMember, this is the value stored in a combo cell, so row values must be of
        /// this enum type.
        /// </summary>
        public GupLogger.EGupLogTypeSettings LogType { get; set; }
    }

    #endregion

    #region Registry Interaction

    /// <summary>
    ///     Initializes a combobox column
    /// </summary>
    /// <param name="regUserLogTypeComboBox"></param>
    private void InitializeRegUserComboBox(DataGridViewComboBoxColumn regUserLogTypeComboBox)
    {
        // Without the combo column, no registry rows are loaded into the grid.
        if (regUserLogTypeComboBox == null) return;
        using (new GupAutomaticLogger())
        {

            // The labels come from the same resource keys as the global log-level combo, so both
            // lists read the same.
            ComponentResourceManager res = new ComponentResourceManager(typeof (GpgOptionsPage));
            var loglevels = new LogLevel[4];

            loglevels[0] = new LogLevel
            {
                // ReSharper disable once LocalizableElement
                LogName = res.GetString("comboBoxLoglevel.Items"),
                LogType = GupLogger.EGupLogTypeSettings.None
            };
            loglevels[1] = new LogLevel
            {
                LogName = res.GetString("comboBoxLoglevel.Items1"),
                LogType = GupLogger.EGupLogTypeSettings.Error
            };
            loglevels[2] = new LogLevel
            {
                LogName = res.GetString("comboBoxLoglevel.Items2"),
                LogType = GupLogger.EGupLogTypeSettings.Warning
            };
            loglevels[3] = new LogLevel
            {
                LogName = res.GetString("comboBoxLoglevel.Items3"),
                LogType = GupLogger.EGupLogTypeSettings.Information
            };

            // ReSharper disable once UseObjectOrCollectionInitializer
            var bindingSourceLogtype = new BindingSource();
            bindingSourceLogtype.DataSource = loglevels;
            regUserLogTypeComboBox.DataSource = bindingSourceLogtype.DataSource;
            regUserLogTypeComboBox.DisplayMember = "LogName";
            regUserLogTypeComboBox.ValueMember = "LogType";

            // Must run after the data source is set, because each added row puts an
            // EGupLogTypeSettings value into the combo cell.
            InitializeComboBoxColumns(Belviren.Tools.Logging.ModuleLog.RegPath);
        }
    }

    /// <summary>
    ///     Initializes the comboboxes with the value they can is set to
    /// </summary>
    /// <param name="path"></param>
    private void InitializeComboBoxColumns(string path)
    {
        using (new GupAutomaticLogger())
        {
            // When the key is missing, the null-conditional makes regKeyNames null and the grid
            // stays empty.
            string[] regKeyNames;
            using (var regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path))
            {
                regKeyNames = regKey?.GetSubKeyNames();
            }
            if (regKeyNames != null)
            {
                foreach (var key in regKeyNames)
                {
                    string regSubPath = System.IO.Path.Combine(path, key);
                    // A subkey with no LogLevel value is shown as None.
                    GupLogger.EGupLogType egpglogtype = GupLogger.EGupLogType.None;

                    // fetching the values
                    if (GupRegistry.UserKeyExists(regSubPath, "LogLevel"))
                    {
                        egpglogtype = (GupLogger.EGupLogType)
                            GupRegistry.GetCurUserKeyVal(regSubPath, "LogLevel", Microsoft.Win32.RegistryValueOptions.None);
                    }

                    // The row's checkbox is checked only when VisibleInSettings holds exactly 1.
                    var bShowSubKey = false;
                    if (GupRegistry.UserKeyExists(regSubPath, "VisibleInSettings"))
                    {
                        bShowSubKey = ((int)GupRegistry.GetCurUserKeyVal(regSubPath, "VisibleInSettings", Microsoft.Win32.RegistryValueOptions.None) == 1);
                    }

                    // setting the values
                    GpgDatagrid.Rows.Add(key, SettingsLogTypeFromConfig(egpglogtype), egpglogtype, bShowSubKey);
                }

            }
        }
    }

    /// <summary>
    ///     Sets all registry values in the Reg UI box
    /// </summary>
    /// <param name="path"></param>
    private void CloseReg(string path)
    {
        using (new GupAutomaticLogger())
        {
            foreach (DataGridViewRow row in GpgDatagrid.Rows)
            {
                // Every row is written, whether or not the user edited it.
                var key = row.Cells["GpgColumn"].Value as string;
                var logtype = row.Cells["GpgDatagridInput"].Value;
                var bshowSubkey = row.Cells["GpgCheckboxColumn"].Value;
                var curSubPath = System.IO.Path.Combine(path, key);
                // When the cell is empty or not a defined EGupLogType, 0 is written as the
                // LogLevel.
                int iType = 0;
                if (logtype != null 
                    && Enum.IsDefined(typeof(GupLogger.EGupLogType), logtype))
                {
                    iType = (int)logtype;
                }
                GupRegistry.SetCurUserKey(curSubPath, "LogLevel", iType);
                // An empty checkbox cell counts as unchecked, so 0 is written.
                int iShow = bshowSubkey != null && (bool)bshowSubkey ? 1 : 0;
                GupRegistry.SetCurUserKey(curSubPath, "VisibleInSettings", iShow);
            }
        }
    }
    #endregion

}
