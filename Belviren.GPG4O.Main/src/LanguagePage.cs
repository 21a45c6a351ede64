/*
 * Fills the language combo box with one item per supported language code, then preselects the item
 * whose code equals the current thread's two-letter UI culture name. Both setup steps raise
 * m_InitUI, so selections made while building the list do not change the culture. A later user
 * choice changes the culture through the environment config and then calls the language-changed
 * subscribers, unless the language setting is read-only. Each item pairs a lowercase code with the
 * display name, and the combo box shows only the name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using Belviren.GPG4O.Main;
using Belviren.GPG4O.Main.Config;
using Belviren.GPG4O.Main.ConfigDialog;
using Belviren.Tools;
using Belviren.KeyManagement;

partial class LanguagePage : ConfigPage
{
	internal delegate void LanguageChangedHandler2(object sender, EventArgs e);

	/// <summary>
	/// True only while the constructor fills or preselects the list, so those selection changes are
	/// ignored by the handler.
	/// </summary>
	private Boolean m_InitUI;
	private LanguageChangedHandler2 m_OnLanguageChanged;
	private EventHandler m_OnStateChanged;

	internal LanguagePage()
	{
		InitializeComponent();
		this.Description = AppResources.LanguagePageDescription
			.Replace(Tags.TAG_APPLICATION_NAME, AppResources.ApplicationName());
		this.Title = AppResources.LanguagePageTitle
			.Replace(Tags.TAG_APPLICATION_NAME, AppResources.ApplicationName());
		this.lblLanguage.Text = this.lblLanguage.Text
			.Replace(Tags.TAG_APPLICATION_NAME, AppResources.ApplicationName());
		// Order matters: InitializeConfig searches the items that InitializeLanguages adds.
		InitializeLanguages();
		InitializeConfig();
	}

	internal void AddLanguageChangedHandler(LanguageChangedHandler2 aLanguageChanged)
	{
		m_OnLanguageChanged = (LanguageChangedHandler2)Delegate.Combine(m_OnLanguageChanged, aLanguageChanged);
	}

	internal void RemoveLanguageChangedHandler(LanguageChangedHandler2 aLanguageChanged)
	{
		m_OnLanguageChanged = (LanguageChangedHandler2)Delegate.Remove(m_OnLanguageChanged, aLanguageChanged);
	}

	internal string GetSelectedLanguage()
	{
		return GetLanguage(-1);
	}

	private void InitializeConfig()
	{
		m_InitUI = true;
		// When no item matches the current culture, nothing is selected and GetSelectedLanguage
		// returns an empty string.
		for (Int32 i = 0; i < cbLanguages.Items.Count; i++)
		{
			String lang = GetLanguage(i);
			if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == lang)
			{
				cbLanguages.SelectedIndex = i;
				break;
			}
		}
		m_InitUI = false;
	}

	private void InitializeLanguages()
	{
		m_InitUI = true;
		String[] supportedLangs = Belviren.GPG4O.Main.Config.Config.SupportedLanguages;

		cbLanguages.Items.Clear();
		for (Int32 i = 0; i < supportedLangs.Length; i++)
		{
			String lang = String.Empty;
			try
			{
				// The key is the prefix plus the uppercased code, so "de" is looked up under the
				// prefix followed by "DE".
				lang = AppResources.ResourceManager.GetString(Constants.Key_DotNetLanguageName + supportedLangs[i].ToUpper());
			}
			catch
			{
				lang = String.Empty;
			}
			// A failed or empty lookup shows the raw code instead.
			if (String.IsNullOrEmpty(lang))
			{
				lang = supportedLangs[i];
			}
			cbLanguages.Items.Add(new LanguageItem(supportedLangs[i], lang));
		}
		m_InitUI = false;
		cbLanguages.Enabled = !Belviren.GPG4O.Main.Environment.Config.Language.IsReadOnly;
	}

	private void OnCbLanguagesSelectedIndexChanged(Object sender, EventArgs e)
	{
		// With a locked language setting, a selection change never reaches ChangeCulture.
		if (Belviren.GPG4O.Main.Environment.Config.Language.IsReadOnly)
		{
			return;
		}
		if (m_InitUI)
		{
			return;
		}
		String lang = GetLanguage(-1);

		Belviren.GPG4O.Main.Environment.Config.ChangeCulture(lang);
		m_OnLanguageChanged(this, EventArgs.Empty);
	}

	/// <summary>
	/// An index of -1 means the current selection; any negative result, including no selection, or
	/// a non-LanguageItem entry gives an empty string.
	/// </summary>
	private String GetLanguage(Int32 anIndex)
	{
		if (anIndex == -1)
		{
			anIndex = cbLanguages.SelectedIndex;
		}

		if (anIndex < 0)
		{
			return String.Empty;
		}

		LanguageItem lang = cbLanguages.Items[anIndex] as LanguageItem;
		if (lang != null)
		{
			return lang.GetCode();
		}
		return String.Empty;
	}

	internal void AddStateChanged(EventHandler aStateChanged)
	{
		m_OnStateChanged = (EventHandler)Delegate.Combine(m_OnStateChanged, aStateChanged);
	}

	internal void RemoveStateChanged(EventHandler aStateChanged)
	{
		m_OnStateChanged = (EventHandler)Delegate.Remove(m_OnStateChanged, aStateChanged);
	}

	#region private inner classes
	private sealed class LanguageItem
	{
		private String m_Value;
		private String m_Key;

		internal LanguageItem(String aLanguageKey, String aLanguageName)
		{
			// Lowercasing turns a code such as "DE" into "de", the form that is compared with the
			// culture name in InitializeConfig.
			m_Key = aLanguageKey.ToLower();
			m_Value = aLanguageName;
		}

		/// <summary>
		/// The combo box displays this translated name.
		/// </summary>
		public override string ToString()
		{
			return m_Value;
		}

		internal String GetCode()
		{
			return m_Key;
		}
	}
	#endregion
}
