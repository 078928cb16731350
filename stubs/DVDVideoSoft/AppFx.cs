// Stand-in for the vendor framework's main-window base (DVDVideoSoft.AppFx), which cannot be had
// here: settings kept in the registry, proxy check, splash, title, layout adjuster.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AppFxApi.Defs;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Utils;
using ProxyConfiguration = DVDVideoSoft.Utils.NetUtils.ProxyConfiguration;

namespace DVDVideoSoft.AppFx
{
	/// <summary>The program's settings by name, read from and written to the registry by DvsMain.</summary>
	public class SettingsProvider
	{
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public void @set(string name, object value)
		{
			values[name] = value;
		}

		public T get<T>(string name, T defaultValue)
		{
			object value;
			if (!values.TryGetValue(name, out value) || value == null)
				return defaultValue;
			try { return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture); }
			catch { return defaultValue; }
		}

		public string getString(string name)
		{
			return get<string>(name, "");
		}

		public bool getBool(string name)
		{
			return get<bool>(name, false);
		}
	}

	public class ThemeLoader
	{
		public string Name = "Default";
	}

	public class LocalizationManager
	{
		public string CurrentCulture { get { return CultureInfo.CurrentUICulture.Name; } }
	}

	/// <summary>Keeps controls aligned with the visual style; the window hands it over once laid out.</summary>
	public abstract class LayoutAdjusterBase
	{
		protected readonly Dictionary<string, int> initialPositions = new Dictionary<string, int>();
		protected readonly Dictionary<string, int> initialDimensionsWidth = new Dictionary<string, int>();

		public virtual void Init(Form form)
		{
		}

		public abstract void Adjust(bool useInitial, bool flag);
	}

	public class DvsMain : Form
	{
		private static readonly string[] ProxyNames = { CommonPN.UseProxy.ToString(), PN.ProxyAddress.ToString(), PN.ProxyPort.ToString(),
			PN.EnableProxyAuth.ToString(), PN.ProxyUserName.ToString(), PN.ProxyPassword.ToString() };
		private static readonly string CommonKey = Programs.DVS_REG_ROOT + "Common";

		public static ILogWriter Log { get; } = new LogWriter
			{ Level = Regedit.ReadInt(false, Programs.DVS_REG_ROOT + PN.Logger.ToString(), PN.LogLevel.ToString(), 4) };

		protected string versionStr;
		protected string availableThemes = "Default";
		protected ThemeLoader themeLoader = new ThemeLoader();
		protected LocalizationManager locMgr = new LocalizationManager();

		private readonly string programKey;
		private readonly SettingsProvider provider = new SettingsProvider();
		private SettingsForm settingsForm;
		private Splash splash;

		public DvsMain()
		{
			versionStr = GetType().Assembly.GetName().Version.ToString();
			programKey = Programs.DVS_REG_ROOT + GetType().Assembly.GetName().Name;
			foreach (string key in new[] { CommonKey, programKey })
				using (Microsoft.Win32.RegistryKey opened = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key))
					foreach (string name in opened == null ? new string[0] : opened.GetValueNames())
						provider.@set(name, opened.GetValue(name));
			Uri systemProxy = NetUtils.GetSystemProxy();
			if (systemProxy != null)
			{
				provider.@set(PN.SystemProxyAddress.ToString(), systemProxy.Host);
				provider.@set(PN.SystemProxyPort.ToString(), systemProxy.Port.ToString());
			}
		}

		public SettingsProvider GetProvider()
		{
			return provider;
		}

		public SettingsForm GetSettingsForm()
		{
			return settingsForm ?? (settingsForm = new SettingsForm { Owner = this });
		}

		/// <summary>Writes the program's own settings; the proxy ones are written by WriteProxySettingsToRegistry.</summary>
		protected virtual void WriteProviderValues()
		{
			foreach (KeyValuePair<string, object> pair in provider.values)
				if (Array.IndexOf(ProxyNames, pair.Key) < 0 && pair.Key != PN.SystemProxyAddress.ToString() && pair.Key != PN.SystemProxyPort.ToString())
					Regedit.Write(false, programKey, pair.Key, pair.Value);
		}

		protected void WriteProxySettingsToRegistry()
		{
			foreach (string name in ProxyNames)
				if (provider.values.ContainsKey(name))
					Regedit.Write(false, CommonKey, name, provider.values[name]);
		}

		/// <summary>
		/// True when the proxy can be used: no proxy, no sign-in needed, or a stored sign-in.
		/// Otherwise asks through AskAboutProxyLogin when askUser is set; the typed sign-in is kept
		/// for this run, and in the registry when the user ticked "remember".
		/// </summary>
		protected bool CheckProxy(bool askUser)
		{
			ProxyConfiguration mode = (ProxyConfiguration)provider.get<int>(CommonPN.UseProxy.ToString(), 0);
			string server = provider.getString((mode == ProxyConfiguration.SystemProxy ? PN.SystemProxyAddress : PN.ProxyAddress).ToString());
			if (mode == ProxyConfiguration.NoProxy || !provider.getBool(PN.EnableProxyAuth.ToString()) || FUt.IsNullOrEmpty(server))
				return true;
			string userName = provider.getString(PN.ProxyUserName.ToString());
			string passwd = provider.getString(PN.ProxyPassword.ToString());
			if (!FUt.IsNullOrEmpty(userName) && !FUt.IsNullOrEmpty(passwd))
				return true;
			bool remember = false;
			if (!askUser || !AskAboutProxyLogin(ref remember, ref userName, ref passwd, server))
				return false;
			provider.@set(PN.ProxyUserName.ToString(), userName);
			provider.@set(PN.ProxyPassword.ToString(), passwd);
			if (remember)
				WriteProxySettingsToRegistry();
			return true;
		}

		protected virtual bool AskAboutProxyLogin(ref bool bRememberPasswd, ref string userName, ref string passwd, string proxyServer)
		{
			return false;
		}

		public void SetSplash(Splash splash)
		{
			this.splash = splash;
		}

		/// <summary>The splash stays up until the main window shows.</summary>
		protected override void OnShown(EventArgs e)
		{
			if (splash != null)
			{
				splash.Close();
				splash = null;
			}
			base.OnShown(e);
		}

		/// <summary>F1 asks for help, as Windows makes it do in every window; Mono's X11 driver does not.</summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData != Keys.F1)
				return base.ProcessCmdKey(ref msg, keyData);
			OnHelpRequested(new HelpEventArgs(MousePosition));
			return true;
		}

		protected string getAppTitleWithVersion()
		{
			AssemblyTitleAttribute title = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyTitleAttribute));
			return (title != null ? title.Title : GetType().Assembly.GetName().Name) + " " + versionStr;
		}

		/// <summary>The taskbar progress of the original; here the window's cursor shows it.</summary>
		protected void changeProgressState(UIProgressState state)
		{
			Cursor = state == UIProgressState.Indeterminate ? Cursors.AppStarting : Cursors.Default;
		}

		/// <summary>Takes the window's layout adjuster: it captures the laid-out controls and follows the visual style.</summary>
		protected void SetLayoutAdjuster(LayoutAdjusterBase adjuster)
		{
			adjuster.Init(this);
			adjuster.Adjust(!Application.RenderWithVisualStyles, false);
		}
	}
}
