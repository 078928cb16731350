// Stand-in for the vendor framework's dialogs and controls (DVDVideoSoft.DialogForms,
// DVDVideoSoft.Controls), which cannot be had here: splash, internal-error dialog, settings,
// proxy sign-in, upload progress and the skinned list.
using System;
using System.Drawing;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.AppFxApi.Defs;
using ProxyConfiguration = DVDVideoSoft.Utils.NetUtils.ProxyConfiguration;

namespace DVDVideoSoft.DialogForms
{
	/// <summary>A small fixed dialog whose controls are placed by Add.</summary>
	public class DialogBase : Form
	{
		protected DialogBase(string text, int width, int height)
		{
			Text = text;
			ClientSize = new Size(width, height);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		protected T Add<T>(T control, string name, string text, int x, int y, int width) where T : Control
		{
			control.Name = name;
			control.Text = text;
			control.SetBounds(x, y, width, control.Height);
			Controls.Add(control);
			return control;
		}

		/// <summary>OK and Cancel at the bottom right, as the accept and cancel buttons.</summary>
		protected void AddButtons(bool withCancel)
		{
			AcceptButton = Add(new Button { DialogResult = DialogResult.OK }, "ok", "OK", ClientSize.Width - (withCancel ? 170 : 85), ClientSize.Height - 35, 75);
			if (withCancel)
				CancelButton = Add(new Button { DialogResult = DialogResult.Cancel }, "cancel", "Cancel", ClientSize.Width - 85, ClientSize.Height - 35, 75);
		}
	}

	public class Splash : Form
	{
		public static Splash ShowSplash(string name, Bitmap image)
		{
			Splash splash = new Splash
			{
				Text = name, FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.CenterScreen,
				ShowInTaskbar = false, BackgroundImage = image, ClientSize = image.Size
			};
			splash.Show();
			splash.Refresh();
			return splash;
		}
	}

	public class ShowRetCodeForm : DialogBase
	{
		public enum Mode { InternalError }

		public string ProgramPageUrlSubstring;

		public ShowRetCodeForm(Form owner, string message, Mode mode) : base("Internal error", 420, 150)
		{
			Owner = owner;
			StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
			Add(new Label { Height = 60 }, "message", message, 10, 10, 400);
			Add(new LinkLabel(), "page", "Program page", 10, 80, 200).LinkClicked += delegate { Programs.OpenProgramPage(ProgramPageUrlSubstring); };
			AddButtons(false);
		}

		public DialogResult ShowModal(Form owner)
		{
			return ShowDialog(owner);
		}
	}

	public class AuthenticationForm : DialogBase
	{
		private readonly Label server;
		private readonly TextBox user, password;
		private readonly CheckBox remember;

		public AuthenticationForm(Form owner) : base("Proxy sign-in", 320, 160)
		{
			Owner = owner;
			server = Add(new Label(), "server", "", 10, 10, 300);
			Add(new Label(), "userLabel", "User:", 10, 40, 80);
			user = Add(new TextBox(), "user", "", 90, 37, 220);
			Add(new Label(), "passwordLabel", "Password:", 10, 70, 80);
			password = Add(new TextBox { UseSystemPasswordChar = true }, "password", "", 90, 67, 220);
			remember = Add(new CheckBox(), "remember", "Remember the password", 10, 95, 300);
			AddButtons(true);
		}

		public DialogResult ShowAuthenticationForm(ref string userName, ref string passwd, string proxyServer, ref bool bRememberPasswd)
		{
			server.Text = "The proxy " + proxyServer + " asks you to sign in.";
			user.Text = userName;
			password.Text = passwd;
			remember.Checked = bRememberPasswd;
			DialogResult result = ShowDialog(Owner);
			if (result == DialogResult.OK)
			{
				userName = user.Text;
				passwd = password.Text;
				bRememberPasswd = remember.Checked;
			}
			return result;
		}
	}

	/// <summary>The proxy settings: none, system or manual, with the address, port and sign-in.</summary>
	public class SettingsForm : DialogBase
	{
		private readonly RadioButton[] modes;
		private readonly TextBox address, port, user, password;
		private readonly CheckBox signIn;

		public SettingsForm() : base("Settings", 360, 250)
		{
			modes = new[] {
				Add(new RadioButton(), "noProxy", "No proxy", 10, 10, 300),
				Add(new RadioButton(), "systemProxy", "Use the system proxy", 10, 35, 300),
				Add(new RadioButton(), "manualProxy", "Use this proxy:", 10, 60, 300) };
			Add(new Label(), "addressLabel", "Address:", 30, 90, 70);
			address = Add(new TextBox(), "address", "", 100, 87, 150);
			Add(new Label(), "portLabel", "Port:", 260, 90, 35);
			port = Add(new TextBox(), "port", "", 295, 87, 55);
			signIn = Add(new CheckBox(), "signIn", "The proxy needs a sign-in", 10, 120, 300);
			Add(new Label(), "userLabel", "User:", 30, 150, 70);
			user = Add(new TextBox(), "user", "", 100, 147, 250);
			Add(new Label(), "passwordLabel", "Password:", 30, 180, 70);
			password = Add(new TextBox { UseSystemPasswordChar = true }, "password", "", 100, 177, 250);
			AddButtons(true);
		}

		/// <summary>Shows the provider's proxy settings; only OK stores the edited ones back.</summary>
		public DialogResult ShowModal(SettingsProvider provider)
		{
			int mode = provider.get<int>(CommonPN.UseProxy.ToString(), 0);
			for (int i = 0; i < modes.Length; i++)
				modes[i].Checked = i == mode;
			address.Text = provider.getString(PN.ProxyAddress.ToString());
			port.Text = provider.getString(PN.ProxyPort.ToString());
			signIn.Checked = provider.getBool(PN.EnableProxyAuth.ToString());
			user.Text = provider.getString(PN.ProxyUserName.ToString());
			password.Text = provider.getString(PN.ProxyPassword.ToString());
			DialogResult result = ShowDialog(Owner);
			if (result == DialogResult.OK)
			{
				provider.@set(CommonPN.UseProxy.ToString(), (int)(modes[2].Checked ? ProxyConfiguration.ManualProxy
					: modes[1].Checked ? ProxyConfiguration.SystemProxy : ProxyConfiguration.NoProxy));
				provider.@set(PN.ProxyAddress.ToString(), address.Text);
				provider.@set(PN.ProxyPort.ToString(), port.Text);
				provider.@set(PN.EnableProxyAuth.ToString(), signIn.Checked);
				provider.@set(PN.ProxyUserName.ToString(), user.Text);
				provider.@set(PN.ProxyPassword.ToString(), password.Text);
			}
			return result;
		}
	}

	/// <summary>Lists the files being processed, with a bar and a Cancel that raises CancelClicked.</summary>
	public class ProgressForm : DialogBase
	{
		private readonly ListView processList;
		private readonly ProgressBar bar;
		private string captionBase = "";
		private bool showPercents;

		public event EventHandler CancelClicked;

		public ProgressDisplayMode DisplayMode;

		public ProgressForm() : base("", 400, 220)
		{
			processList = Add(new ListView { View = View.Details, HeaderStyle = ColumnHeaderStyle.None, Height = 120 }, "processList", "", 10, 10, 380);
			processList.Columns.Add("", 355);
			bar = Add(new ProgressBar(), "bar", "", 10, 140, 380);
			Add(new Button(), "cancel", "Cancel", 315, 185, 75).Click += delegate { OnCancelClicked(); };
		}

		public bool MarqueeMode
		{
			get { return bar.Style == ProgressBarStyle.Marquee; }
			set { bar.Style = value ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous; }
		}

		/// <summary>The bar, in percent.</summary>
		public int Position
		{
			get { return bar.Value; }
			set { bar.Value = Math.Max(0, Math.Min(100, value)); UpdateCaption(); }
		}

		public void SetPosition(bool useLocation, FormStartPosition position, int x, int y)
		{
			StartPosition = useLocation ? FormStartPosition.Manual : position;
			if (useLocation)
				Location = new Point(x, y);
		}

		public void SetCaptionBase(string caption, bool showPercents)
		{
			captionBase = caption;
			this.showPercents = showPercents;
			UpdateCaption();
		}

		private void UpdateCaption()
		{
			Text = showPercents ? captionBase + " " + bar.Value + "%" : captionBase;
		}

		public void ShowProgressForm(Form owner, bool modal)
		{
			if (modal)
				ShowDialog(owner);
			else
				Show(owner);
		}

		public void HideAndClear()
		{
			Hide();
			processList.Items.Clear();
			Position = 0;
		}

		public void AddProcessString(ProcessingString line, bool replaceLast)
		{
			if (replaceLast && processList.Items.Count > 0)
				processList.Items.RemoveAt(processList.Items.Count - 1);
			processList.Items.Add(new ListViewItem(line.Text) { ForeColor = line.Color }).EnsureVisible();
		}

		public Color GetColor(ProgressColorKind kind)
		{
			return SystemColors.WindowText;
		}

		private void OnCancelClicked()
		{
			if (CancelClicked != null)
				CancelClicked(this, EventArgs.Empty);
		}

		/// <summary>Closing the window is a Cancel; it is hidden, not closed, by HideAndClear.</summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				OnCancelClicked();
			}
			base.OnFormClosing(e);
		}
	}
}

namespace DVDVideoSoft.Controls
{
	/// <summary>The list of the vendor's skin; its background picture shows while no scroll bar does.</summary>
	public class SkinListView : ListView
	{
		private bool drawBackgroundImage;

		public bool DrawBackgroundImage
		{
			get { return drawBackgroundImage; }
			set { drawBackgroundImage = value; Invalidate(); }
		}

		public void Refresh(bool eraseBackground)
		{
			Invalidate(eraseBackground);
			Update();
		}
	}
}
