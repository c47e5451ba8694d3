/*
 * Wizard model for unattended runs. Settings come first from an XML file of add elements with key
 * and value attributes, then from command-line "/Key value" pairs that override them. The wizard
 * properties read these settings by key. The constructor loads both sources, sets
 * create-new-database mode from the Create setting and determines the starting database version,
 * logging and rethrowing any failure. License acceptance is fixed to true, and NoPrompt chooses
 * whether the first step asks for confirmation.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml.Linq;
using LORLANIX.Utils.Logging;
using WinRecs.Updater.Tasks;
using WinRecsUpdater.ViewModels;

namespace WinRecs.Updater.Model
{
	public class QuietWizardModel : WizardModel
	{
		private readonly string quietSettingsFilePath;
		private readonly string[] commandLineArgs;

		public QuietWizardModel(string quietSettingsFilePath, string[] commandLineArgs)
		{
			this.quietSettingsFilePath = quietSettingsFilePath;
			this.commandLineArgs = commandLineArgs;
			// The constructor loads the settings, so they are ready before any overridden property
			// can read them.
			this.InitializeQuietSettings();
		}

		public NameValueCollection Settings
		{ get; set; }

		public override bool IsQuietMode => true;

		public string FileName
		{
			get { return Path.GetFileNameWithoutExtension(this.quietSettingsFilePath); }
		}

		public override string WizardCaption
		{
			get { return $"{base.WizardCaption} - QUIET MODE - {FileName}"; }
		}

		public override bool IsLicenseAgreementAccepted => true;

		/// <summary>
		/// A missing key yields null, because NameValueCollection returns null for absent keys.
		/// </summary>
		public override string ServerName => Settings["ServerName"];

		public override string DatabaseName => Settings["DatabaseName"];

		/// <summary>
		/// The name matches without regard to case; text that is not an enum member name makes
		/// Enum.Parse throw.
		/// </summary>
		public override AuthenticationType Authentication
		{
			// Defaults to Lorlanix when no Authentication setting is given.
			get { return this.ParseEnum("Authentication", AuthenticationType.Lorlanix); }
		}

		public override string UserName => Settings["UserName"];

		public override string Password => Settings["Password"];

		public bool NoPrompt => this.ParseBoolean("NoPrompt");

		public bool CreateMode => this.ParseBoolean("Create");

		public override IWizardStep GetFirstStep(WizardStepFactory factory)
		{
			// Without NoPrompt=true the user still gets a confirmation step; with it, installation
			// starts silently.
			if (!NoPrompt) return factory.ConfirmInstallStep();
		    
            return factory.InstallUpdateStepSilent();
		}

		private void InitializeQuietSettings()
		{
			try
			{
				this.LoadQuietSettingsFromFile();
				this.LoadQuietSettingsFromCmdArgs();
				this.SetCreateNewDatabaseMode(this.CreateMode);
				DetermineStartingDatabaseVersion();
			}
			catch (Exception x)
			{
				throw Log.Exception(x);
			}
		}

		private void LoadQuietSettingsFromFile()
		{
			// Settings is created even when the file is absent, so command-line values can still
			// be stored.
			Settings = new NameValueCollection();
			if (!File.Exists(this.quietSettingsFilePath))
				return;
			var doc = XDocument.Load(this.quietSettingsFilePath);
			// An add element lacking a key or value attribute throws here, and the constructor
			// logs and rethrows it. Add appends rather than replaces, so a key repeated in the
			// file reads back as comma-joined values.
			foreach (var element in doc.Root.Elements("add"))
			{
				string key = element.Attribute("key").Value;
				string value = element.Attribute("value").Value;
				Settings.Add(key, value);
			}
			scriptDirectory = Settings["ScriptDirectory"];
		}

		private void LoadQuietSettingsFromCmdArgs()
		{
			// Example: the args "/ServerName", "db01", "/NoPrompt", "true" set ServerName to db01
			// and NoPrompt to true. A value with no preceding /key is ignored, and a /key followed
			// directly by another /key gets no value.
			string key = null;
			foreach (var arg in this.commandLineArgs)
			{
				if (arg.StartsWith("/"))
				{
					key = arg.Substring(1);
				}
				else
				{
					if (!string.IsNullOrWhiteSpace(key) && !arg.StartsWith("/"))
						Settings[key] = arg;
					key = null;
				}
			}
			// scriptDirectory is read again here, so a command-line ScriptDirectory overrides the
			// file's value.
			scriptDirectory = Settings["ScriptDirectory"];
		}

		private TEnum ParseEnum<TEnum>(string propertyName, TEnum defaultValue) where TEnum : struct
		{
			var value = Settings.Get(propertyName);
			if (value == null)
				return defaultValue;
			return (TEnum)Enum.Parse(typeof(TEnum), value, ignoreCase: true);
		}

		private bool ParseBoolean(string propertyName, bool defaultValue = false)
		{
			string value = Settings.Get(propertyName);
			if (value == null)
				return defaultValue;
			bool flag;
			// Text that bool.TryParse rejects falls back to the default instead of throwing;
			// "TRUE" and "false" are accepted in any case.
			if (!bool.TryParse(value, out flag))
				flag = defaultValue;
			return flag;
		}
	}
}
