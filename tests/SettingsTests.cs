/*
 * Checks that the settings dialog, the stored registry values and the upload task agree, and that
 * a proxy sign-in that is not stored gets asked for. Each test first deletes the program's
 * registry tree under HKEY_CURRENT_USER. It then writes settings through the window's
 * SettingsProvider and reads them back from the provider, the registry, the task the Upload button
 * builds, or the engine's log. Dialogs are answered with Ui.Answer before the call that opens
 * them.
 */
using System;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.Utils;
using DVDVideoSoft.Utils.UploadTypes;
using FreeUploaderForFacebook;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>Settings, proxy sign-in and help, through Main and the framework stand-in.</summary>
    public class SettingsTests : IDisposable
    {
        private const string Common = @"Software\DVDVideoSoft\Common";
        private Main main;

        public SettingsTests()
        {
            // The false argument lets this succeed when the tree does not exist yet.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\DVDVideoSoft", false);
            main = Ui.ShowMain();
        }

        public void Dispose()
        {
            Ui.Run(() => main.Close());
        }

        private SettingsProvider Provider
        {
            get { return main.GetProvider(); }
        }

        /// <summary>The task that the Upload button builds from the settings.</summary>
        private UploadTask UploadTask()
        {
            // Adding a row first gives the Upload button something to send, and the task is read
            // from a private field within the same UI call.
            return Ui.Run(() =>
            {
                Ui.Call(main, "AddItemToList", "/a/1.jpg");
                Ui.Call(main, "uploadButton_Click", null, null);
                return (UploadTask)Ui.Get(main, "currentTask");
            });
        }

        private void Set(params object[] nameValues)
        {
            // Values come as name and value pairs, so the count must be even; an odd count reads
            // past the end of the array.
            for (int i = 0; i < nameValues.Length; i += 2)
                Provider.@set(nameValues[i].ToString(), nameValues[i + 1]);
        }

        [Fact]
        public void SettingsOkWritesTheProxyThatTheUploadUsesAndCancelWritesNothing()
        {
            Ui.Answer(dialog =>
            {
                // The dialog's controls are found by their names.
                Ui.Find<RadioButton>(dialog, "manualProxy").Checked = true;
                Ui.Find<TextBox>(dialog, "address").Text = "proxy.lan";
                Ui.Find<TextBox>(dialog, "port").Text = "3128";
                Ui.Find<CheckBox>(dialog, "signIn").Checked = true;
                Ui.Find<TextBox>(dialog, "user").Text = "ann";
                Ui.Find<TextBox>(dialog, "password").Text = "pw";
                Ui.Find<Button>(dialog, "ok").PerformClick();
            });
            Ui.Run(() => Ui.Call(main, "ShowSettings", null, null));
            // OK writes straight to the registry under the Common key.
            Assert.Equal("proxy.lan", Regedit.Read(false, Common, "ProxyAddress"));
            // Besides the proxy, OK stores the version, log level 4 and the default theme.
            Assert.Equal(Ui.Get(main, "versionStr"), Provider.getString("VersionStr"));
            Assert.Equal(4, Provider.get<int>("LogLevel", 0));
            Assert.Equal("Default", Provider.getString("CurrentTheme"));

            // Cancel drops the edited address, so the stored one stays.
            Ui.Answer(dialog => { Ui.Find<TextBox>(dialog, "address").Text = "other.lan"; Ui.Find<Button>(dialog, "cancel").PerformClick(); });
            Ui.Run(() => Ui.Call(main, "ShowSettings", null, null));
            Assert.Equal("proxy.lan", Provider.getString("ProxyAddress"));

            // After a restart the upload hands the stored proxy to the engine.
            Ui.Run(() => main.Close());
            main = Ui.ShowMain();
            UploadTask();
            // The new window reads the proxy from the registry, because nothing carries over from
            // the closed window.
            Ui.Run(() => Ui.Call(main, "SetEngineProxy"));
            Assert.EndsWith("proxy proxy.lan:3128 user=ann\n", Ui.EngineLog());
        }

        [Fact]
        public void TheUploadReadsTheSystemOrManualProxyAndItsSignInOnlyWithAnAddress()
        {
            // UseProxy follows NetUtils.ProxyConfiguration: 1 means the system proxy, 2 the manual
            // one and 0 none.
            Set("UseProxy", 1, "SystemProxyAddress", "sys.lan", "SystemProxyPort", "8080", "ProxyAddress", "man.lan", "ProxyPort", "3128",
                "EnableProxyAuth", false, "ProxyUserName", "ann", "ProxyPassword", "pw");
            UploadTask task = UploadTask();
            Assert.True(task.UseProxy);
            Assert.Equal("sys.lan", task.ProxyServer);
            Assert.Equal(8080, task.ProxyPort);
            // With sign-in off, the user is empty even though a name is stored.
            Assert.Equal("", task.ProxyUser);

            Set("UseProxy", 2, "EnableProxyAuth", true);
            task = UploadTask();
            Assert.Equal("man.lan", task.ProxyServer);
            Assert.Equal("ann", task.ProxyUser);
            Assert.Equal("pw", task.ProxyPassword);

            // Without a manual address, the stored user is dropped, and a port that is not a
            // number becomes 0.
            Set("ProxyAddress", "", "ProxyPort", "none");
            task = UploadTask();
            Assert.Equal("", task.ProxyUser);
            Assert.Equal(0, task.ProxyPort);

            Set("UseProxy", 0);
            Assert.False(UploadTask().UseProxy);
        }

        [Fact]
        public void AProxySignInThatIsNotStoredIsAskedForCancelRefusesAndOkRemembers()
        {
            // The one-shot timer ran the check once the window showed.
            Ui.Until(() => !((Timer)Ui.Get(main, "proxyCheckTimer")).Enabled);
            // A manual proxy with sign-in turned on but no stored user is what makes the check
            // ask.
            Set("UseProxy", 2, "ProxyAddress", "proxy.lan", "EnableProxyAuth", true);
            Ui.Answer(dialog => Ui.Find<Button>(dialog, "cancel").PerformClick());
            // Cancel in the sign-in dialog makes the check return false.
            Assert.False((bool)Ui.Run(() => Ui.Call(main, "CheckProxy", true)));

            Ui.Answer(dialog =>
            {
                // The dialog names the proxy server it is asking about.
                Assert.Contains("proxy.lan", Ui.Find<Label>(dialog, "server").Text);
                Ui.Find<TextBox>(dialog, "user").Text = "bob";
                Ui.Find<TextBox>(dialog, "password").Text = "pw";
                Ui.Find<CheckBox>(dialog, "remember").Checked = true;
                Ui.Find<Button>(dialog, "ok").PerformClick();
            });
            Ui.Run(() => Ui.Call(main, "proxyCheckTimer_Tick", null, null));
            // With remember checked, the name is written to the registry, so the next check passes
            // with no dialog to answer.
            Assert.Equal("bob", Regedit.Read(false, Common, "ProxyUserName"));
            Assert.True((bool)Ui.Run(() => Ui.Call(main, "CheckProxy", false)));
        }

        [Fact]
        public void F1LogsTheProgramPage()
        {
            // F1 goes through the key handler, and the page address is written to standard error,
            // which Ui.Log captures.
            Ui.Run(() => Ui.Call(main, "ProcessCmdKey", new Message(), Keys.F1));
            Assert.Contains("Open in browser: " + Programs.ProgramPageBase + "free-uploader-for-facebook.htm", Ui.Log.ToString());
        }
    }
}
