/*
 * Loads the general settings into the controls when the page is built and writes them back in
 * Save. The language combo box is filled from the supported language codes, each shown under a
 * resource name or its raw code. Applying a changed culture restarts the updater and rebuilds the
 * combo texts in place. The update check box shows the inverse of the stored update flag. The
 * clear-settings row is refreshed from the count of remembered dialog results after every reset.
 */
using GupGui;
using Belviren.GPG4O.Main.ConfigDialog;
using Belviren.GPG4O.Main.Update;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using AppConfig = Belviren.GPG4O.Main.Config.Config;

internal sealed class LanguageConfigPage : ConfigPage
{
    private static AppConfig EnvConfig => AppConfig.Instance;

    /// <summary>
    /// Lower-cased code of the configured language, read in initLanguage to preselect the matching
    /// combo entry.
    /// </summary>
    private string _mailLanguage;
    private System.ComponentModel.IContainer components = null;
    private Label label3;
    private ComboBox comboBoxMailLanguage;
    private HeadingBarOld baseOptionsHeader;
    private ExtendedTableLayoutPanel tlpBase;
    private CheckBox checkBoxHideSendOptions;
    private HeadingBarOld sendOptionsHeader;
    private Label labelClearSettings;
    private HeadingBarOld clearSettingsHeader;
    private Button buttonClearSettings;
    private HeadingBarOld miscellaneousHeader;
    private CheckBox checkBoxEnableUpdateCheck;

    #region constructor

    internal LanguageConfigPage()
    {
        InitializeComponent();

        // Set after InitializeComponent, so it replaces the "Misc" title assigned there.
        Title = AppResources.GeneralHeader;
        checkBoxHideSendOptions.Enabled = !EnvConfig.SendOptionsHiddenWhenAccountInactive.IsReadOnly;
        checkBoxHideSendOptions.Checked = EnvConfig.SendOptionsHiddenWhenAccountInactive.Value;
        // The stored flag is negated here and negated again in Save, so an untouched box writes
        // back the same value.
        checkBoxEnableUpdateCheck.Checked = ! (bool)EnvConfig.getEnableUpdate();
        initLanguage();
        InitClearConfigFilesStuff();
        // Marked valid unconditionally; nothing in this page clears it.
        isValidated = true;
        SetValid(true);
    }

    #endregion

    #region language support

    internal string GetSelectedLanguage()
    {
        return _mailLanguage;
    }

    internal void SetSelectedLanguage(string value)
    {
        _mailLanguage = value;
    }

    private void initLanguage()
    {
        string[] languages = AppConfig.SupportedLanguages;
        SetSelectedLanguage(EnvConfig.Language.Value.ToLower());
        // Stays -1, showing no selection, when no supported code equals the lower-cased current
        // language.
        comboBoxMailLanguage.SelectedIndex = -1;
        for (int i = 0; i < languages.Length; i++)
        {
            string languageString;
            try
            {
                // The display name comes from a resource keyed by the upper-cased code; a missing
                // key or a lookup exception falls back to the raw code.
                languageString = AppResources.ResourceManager.GetString("__Language__" + languages[i].ToUpper());
            }
            catch
            {
                languageString = string.Empty;
            }
            if (string.IsNullOrEmpty(languageString))
            {
                languageString = languages[i];
            }
            comboBoxMailLanguage.Items.Add(new LanguageItem(languages[i], languageString));
            if (GetSelectedLanguage().CompareTo(languages[i]) == 0)
            {
                // i is also the item's position, because the combo starts empty and gets exactly
                // one item per pass.
                comboBoxMailLanguage.SelectedIndex = i;
            }
        }
        comboBoxMailLanguage.Enabled = !EnvConfig.Language.IsReadOnly;
    }

    internal void ApplyLanguage()
    {
        if (EnvConfig.Language.IsReadOnly)
        {
            // cannot save
            return;
        }
        int index = comboBoxMailLanguage.SelectedIndex;

        if (index < 0)
        {
            // no or wrong selection
            return;
        }

        string chosenLanguage = (comboBoxMailLanguage.Items[index] as LanguageItem).GetCode();
        // The updater is restarted, Shutdown before Start, only when ChangeCulture reports a
        // change; the combo texts are rebuilt either way.
        if (EnvConfig.ChangeCulture(chosenLanguage))
        {
            Updater.Instance.Shutdown();
            Updater.Instance.Start();
        }
        initLanguageData();
    }

    internal void Save()
    {
        // The language is applied first; both flags are then written even if the culture did not
        // change.
        ApplyLanguage();
        EnvConfig.getEnableUpdate().Value = ! checkBoxEnableUpdateCheck.Checked;
        if (!EnvConfig.SendOptionsHiddenWhenAccountInactive.IsReadOnly)
        {
            // only save if configurable
            EnvConfig.SendOptionsHiddenWhenAccountInactive.Value = checkBoxHideSendOptions.Checked;
        }

    }

    private void initLanguageData()
    {
        string languageString;


        // Saved first because removing the selected item can reset SelectedIndex.
        int index = comboBoxMailLanguage.SelectedIndex;

        string[] supportedLanguages = AppConfig.SupportedLanguages;

        foreach (string language in supportedLanguages)
        {
            try
            {
                languageString = AppResources.ResourceManager.GetString("__Language__" + language.ToUpper());
            }
            catch
            {
                languageString = string.Empty;
            }
            if (string.IsNullOrEmpty(languageString))
            {
                languageString = language;
            }
            // New items are appended before the old ones go, so for a moment the list holds both
            // sets.
            comboBoxMailLanguage.Items.Add(new LanguageItem(language, languageString));

        }


        // Removes the first N items, which assumes the combo held exactly one item per supported
        // language. Example: with three languages and index 1, [a,b,c] becomes [a,b,c,a',b',c'].
        // Three removals leave [a',b',c'], and index 1 selects b' again.
        for (int i = 0; i < supportedLanguages.Length; i++)
        {
            comboBoxMailLanguage.Items.RemoveAt(0);
        }
        comboBoxMailLanguage.SelectedIndex = index;

    }

    #endregion

    #region clean up temporary results dir

    private void buttonClearSettings_Click(object sender, EventArgs e)
    {
        EnvConfig.DialogResultProperties_Reset();
        // Re-reads the count, so after the reset the label switches to the no-settings text and
        // the button is disabled.
        InitClearConfigFilesStuff();
    }

    private void InitClearConfigFilesStuff()
    {
        // A count of zero shows the no-settings label and disables the button.
        bool hasDialogResultsToClean = (0 < EnvConfig.DialogResultProperties_Count());
        labelClearSettings.Text = hasDialogResultsToClean ? AppResources.ConfigLabelClearSettings : AppResources.ConfigLabelNoSettings;
        buttonClearSettings.Enabled = hasDialogResultsToClean;
    }

    #endregion

    #region IDisposable Members

    protected override void Dispose(bool disposing)
    {
        // Components are released only when called with disposing true, not from a finalizer.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LanguageConfigPage));
        this.tlpBase = new ExtendedTableLayoutPanel();
        this.clearSettingsHeader = new HeadingBarOld();
        this.labelClearSettings = new System.Windows.Forms.Label();
        this.sendOptionsHeader = new HeadingBarOld();
        this.checkBoxHideSendOptions = new System.Windows.Forms.CheckBox();
        this.baseOptionsHeader = new HeadingBarOld();
        this.miscellaneousHeader = new HeadingBarOld();
        this.label3 = new System.Windows.Forms.Label();
        this.comboBoxMailLanguage = new System.Windows.Forms.ComboBox();
        this.buttonClearSettings = new System.Windows.Forms.Button();
        this.checkBoxEnableUpdateCheck = new CheckBox();
        this.tlpBase.SuspendLayout();
        this.SuspendLayout();
        // 
        // tlpBase
        // 
        resources.ApplyResources(this.tlpBase, "tlpBase");
        this.tlpBase.Controls.Add(this.clearSettingsHeader, 0, 13);
        this.tlpBase.Controls.Add(this.labelClearSettings, 0, 12);
        this.tlpBase.Controls.Add(this.sendOptionsHeader, 0, 11);
        this.tlpBase.Controls.Add(this.checkBoxHideSendOptions, 0, 10);
        this.tlpBase.Controls.Add(this.baseOptionsHeader, 0, 9);
        this.tlpBase.Controls.Add(this.miscellaneousHeader, 0, 0);
        this.tlpBase.Controls.Add(this.label3, 0, 1);
        this.tlpBase.Controls.Add(this.comboBoxMailLanguage, 1, 1);
        this.tlpBase.Controls.Add(this.buttonClearSettings, 1, 12);
        this.tlpBase.Controls.Add(this.checkBoxEnableUpdateCheck, 0, 14);
        this.tlpBase.Name = "tlpBase";
        // 
        // clearSettingsHeader
        // 
        resources.ApplyResources(this.clearSettingsHeader, "headingBar2");
        this.tlpBase.SetColumnSpan(this.clearSettingsHeader, 2);
        this.clearSettingsHeader.IsEnlargeAble = false;
        this.clearSettingsHeader.IsEnlarged = false;
        this.clearSettingsHeader.LineColor = System.Drawing.Color.DarkGray;
        this.clearSettingsHeader.Name = "headingBar2";
        this.clearSettingsHeader.TabStop = false;
        // 
        // labelClearSettings
        // 
        resources.ApplyResources(this.labelClearSettings, "labelClearSettings");
        this.labelClearSettings.Name = "labelClearSettings";
        // 
        // sendOptionsHeader
        // 
        resources.ApplyResources(this.sendOptionsHeader, "headingBar7");
        this.tlpBase.SetColumnSpan(this.sendOptionsHeader, 2);
        this.sendOptionsHeader.IsEnlargeAble = false;
        this.sendOptionsHeader.IsEnlarged = false;
        this.sendOptionsHeader.LineColor = System.Drawing.Color.DarkGray;
        this.sendOptionsHeader.Name = "headingBar7";
        this.sendOptionsHeader.TabStop = false;
        // 
        // checkBoxHideSendOptions
        // 
        resources.ApplyResources(this.checkBoxHideSendOptions, "checkBoxHideSendOptions");
        this.tlpBase.SetColumnSpan(this.checkBoxHideSendOptions, 2);
        this.checkBoxHideSendOptions.Name = "checkBoxHideSendOptions";
        this.checkBoxHideSendOptions.UseVisualStyleBackColor = true;
        // 
        // baseOptionsHeader
        // 
        this.tlpBase.SetColumnSpan(this.baseOptionsHeader, 2);
        resources.ApplyResources(this.baseOptionsHeader, "baseOptionsHeader");
        this.baseOptionsHeader.IsEnlargeAble = false;
        this.baseOptionsHeader.IsEnlarged = false;
        this.baseOptionsHeader.LineColor = System.Drawing.Color.DarkGray;
        this.baseOptionsHeader.Name = "baseOptionsHeader";
        this.baseOptionsHeader.TabStop = false;
        // 
        // miscellaneousHeader
        // 
        this.tlpBase.SetColumnSpan(this.miscellaneousHeader, 2);
        resources.ApplyResources(this.miscellaneousHeader, "miscellaneousHeader");
        this.miscellaneousHeader.IsEnlargeAble = false;
        this.miscellaneousHeader.IsEnlarged = false;
        this.miscellaneousHeader.LineColor = System.Drawing.Color.DarkGray;
        this.miscellaneousHeader.Name = "miscellaneousHeader";
        this.miscellaneousHeader.TabStop = false;
        // 
        // label3
        // 
        resources.ApplyResources(this.label3, "label3");
        this.label3.Name = "label3";
        // 
        // comboBoxMailLanguage
        // 
        resources.ApplyResources(this.comboBoxMailLanguage, "comboBoxMailLanguage");
        this.comboBoxMailLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.comboBoxMailLanguage.FormattingEnabled = true;
        this.comboBoxMailLanguage.Name = "comboBoxMailLanguage";
        // 
        // buttonClearSettings
        // 
        resources.ApplyResources(this.buttonClearSettings, "buttonClearSettings");
        this.buttonClearSettings.Name = "buttonClearSettings";
        this.buttonClearSettings.UseVisualStyleBackColor = true;
        this.buttonClearSettings.Click += new System.EventHandler(this.buttonClearSettings_Click);
        //
        // checkBoxEnableUpdateCheck
        //
        resources.ApplyResources(this.checkBoxEnableUpdateCheck, "checkBoxEnableUpdateCheck");
        this.tlpBase.SetColumnSpan(this.checkBoxEnableUpdateCheck, 2);
        this.checkBoxEnableUpdateCheck.Name = "checkBoxEnableUpdateCheck";
        this.checkBoxEnableUpdateCheck.UseMnemonic = false;
        this.checkBoxEnableUpdateCheck.UseVisualStyleBackColor = true;
        // 
        // mailLanguageConfig
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        this.BackColor = System.Drawing.SystemColors.Control;
        this.Controls.Add(this.tlpBase);
        this.Name = "mailLanguageConfig";
        this.Tag = "Misc";
        Title = "Misc";
        this.tlpBase.ResumeLayout(false);
        this.tlpBase.PerformLayout();
        this.ResumeLayout(false);

    }

    #endregion

    #region helpers

    /// <summary>
    /// Combo entry pairing a lower-cased language code with its display text; ToString supplies the
    /// text the combo shows.
    /// </summary>
    private sealed class LanguageItem
    {
        private string _lg;
        private string _text;

        public LanguageItem(string lg, string text)
        {
            // Lower-cased, so ApplyLanguage always passes a lower-case code to ChangeCulture.
            _lg = lg.ToLower();
            _text = text;
        }

        public override string ToString()
        {
            return _text;
        }

        public string GetCode()
        {
            return _lg;
        }
    }

    #endregion
}
