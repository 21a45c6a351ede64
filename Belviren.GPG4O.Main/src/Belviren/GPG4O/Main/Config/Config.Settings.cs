/*
 * Settings of the add-in that its dialogs, the updater and the crypto engine read and Config.cs
 * does not declare: the first-run wizard's flags, the update check, the attachment archive options
 * and a few switches. They are stored like the other plain settings, under the configuration path.
 */
namespace Belviren.GPG4O.Main.Config
{
	using global::Belviren.Tools;

	public partial class Config
	{
		/// <summary>
		/// The first-run wizard still has to run; cleared when it finishes or an import succeeds.
		/// </summary>
		internal BoolConfigProperty ShowConfigWizard()
		{
			return this.GetPropObj<BoolConfigProperty>("ShowConfigWizard", true) as BoolConfigProperty;
		}

		/// <summary>
		/// The wizard's "show at start" box: the wizard runs at every start.
		/// </summary>
		internal BoolConfigProperty ShowConfigWizardAtStart()
		{
			return this.GetPropObj<BoolConfigProperty>("ShowConfigWizardAtStart", false) as BoolConfigProperty;
		}

		/// <summary>
		/// Saved attachments are packed into a zip archive.
		/// </summary>
		internal BoolConfigProperty SaveAttachmentsAsZip()
		{
			return this.GetPropObj<BoolConfigProperty>("SaveAttachmentsAsZip", false) as BoolConfigProperty;
		}

		/// <summary>
		/// Saved attachments are packed into a 7-zip archive.
		/// </summary>
		internal BoolConfigProperty SaveAttachmentsAs7zip()
		{
			return this.GetPropObj<BoolConfigProperty>("SaveAttachmentsAs7zip", false) as BoolConfigProperty;
		}

		/// <summary>
		/// How the add-in looks for updates of itself (off, on request, automatically after start).
		/// </summary>
		internal CustomConfigProperty<ProgressDialog.ConfigSetting> UpdateCheckMode()
		{
			string name = "UpdateCheckMode";
			CustomConfigProperty<ProgressDialog.ConfigSetting> customConfigProperty = this.GetPropObj<CustomConfigProperty<ProgressDialog.ConfigSetting>>(this.RegPathToConfiguration, name, null) as CustomConfigProperty<ProgressDialog.ConfigSetting>;
			if (customConfigProperty == null)
			{
				IntConfigProperty stored = this.GetPropObj<IntConfigProperty>("UpdateCheckSetting", (int)ProgressDialog.ConfigSetting.Manual) as IntConfigProperty;
				customConfigProperty = this.GetPropObj<CustomConfigProperty<ProgressDialog.ConfigSetting>>(this.RegPathToConfiguration, name, new CustomConfigProperty<ProgressDialog.ConfigSetting>
				{
					FuncGetIsReadOnly = () => stored.IsReadOnly,
					FuncGetValue = () => (ProgressDialog.ConfigSetting)(int)stored,
					FuncSetValue = value => stored.Value = (int)value
				}) as CustomConfigProperty<ProgressDialog.ConfigSetting>;
			}
			return customConfigProperty;
		}

		/// <summary>
		/// Seconds after start before the automatic update check.
		/// </summary>
		public IntConfigProperty UpdateCheckAtStartupDelay =>
			this.GetPropObj<IntConfigProperty>("UpdateCheckAtStartupDelay", 60) as IntConfigProperty;

		/// <summary>
		/// Stored inverted: true turns the options page's update check box off.
		/// </summary>
		internal BoolConfigProperty getEnableUpdate()
		{
			return this.GetPropObj<BoolConfigProperty>("EnableUpdate", false) as BoolConfigProperty;
		}

		internal BoolConfigProperty GetShowSplashScreen()
		{
			return this.GetPropObj<BoolConfigProperty>("ShowSplashScreen", true) as BoolConfigProperty;
		}

		/// <summary>
		/// No home-directory backup is made at all, not even the one before an upgrade.
		/// </summary>
		public BoolConfigProperty NoGeneralBackup =>
			this.GetPropObj<BoolConfigProperty>("NoGeneralBackup", false) as BoolConfigProperty;

		/// <summary>
		/// Key files attached to received mails are offered for import.
		/// </summary>
		public BoolConfigProperty FindPublicKeyInMailAttachments =>
			this.GetPropObj<BoolConfigProperty>("FindPublicKeyInMailAttachments", true) as BoolConfigProperty;

		public BoolConfigProperty EmailProcessing_LogAttachmentInfoAlways =>
			this.GetPropObj<BoolConfigProperty>("EmailProcessing_LogAttachmentInfoAlways", false) as BoolConfigProperty;
	}
}
