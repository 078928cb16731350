/*
 * Checks how the program starts: how the main window is built and laid out, and the start routine
 * run on its own thread. Start invokes the private RunApplication by reflection on a new STA
 * thread and keeps passing the open forms to a watcher. The watcher closes the form it waits for,
 * which lets the start return. One test watches the splash give way to the main window; the other
 * moves the engine library aside and expects an error form and no main window.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DVDVideoSoft.DialogForms;
using FreeUploaderForFacebook;
using Xunit;

namespace Tests
{
    public class StartupTests
    {
        [Fact]
        public void MainIsBuiltWithItsEngineOpenedAndItsControlsLaidOut()
        {
            // The window is built on the UI thread but never shown, and it is disposed at the end.
            Main main = Ui.Run(() => new Main());
            Assert.True(((UploadEngineWrapper)Ui.Get(main, "uploadEngine")).IsOpened());
            Button add = (Button)Ui.Get(main, "addButton");
            Assert.Equal("Add...", add.Text);
            Assert.Equal(new Point(495, 10), add.Location);
            Assert.Equal("Upload", ((Button)Ui.Get(main, "uploadButton")).Text);
            Assert.Equal(new Size(600, 420), main.ClientSize);
            Ui.Run(() => main.Dispose());
        }

        /// <summary>Runs the program's start on a thread of its own and returns once it has ended.</summary>
        private static void Start(Func<Form[], bool> watch)
        {
            // Runs Ui's static constructor first, so the profile variable and the captured
            // standard error are in place before the program starts.
            Ui.Run(() => { });
            MethodInfo run = typeof(Main).Assembly.GetType("Launcher.StartupRunner").GetMethod("RunApplication", BindingFlags.Static | BindingFlags.NonPublic);
            Thread thread = new Thread(() => run.Invoke(null, null));
            // Windows Forms needs a single-threaded apartment on any thread that runs forms.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            DateTime end = DateTime.Now.AddSeconds(20);
            while (thread.IsAlive)
            {
                Assert.True(DateTime.Now < end, "timed out");
                // The open-forms collection can change while it is copied from another thread,
                // which throws InvalidOperationException; that round is skipped and the loop tries
                // again.
                try { if (watch(Application.OpenForms.Cast<Form>().ToArray())) break; }
                catch (InvalidOperationException) { }
            }
            // Once the watcher has closed its form, the start must end within 20 seconds.
            Assert.True(thread.Join(20000));
        }

        [Fact]
        public void TheSplashShowsUntilTheMainWindowShows()
        {
            bool splashSeen = false;
            Start(forms =>
            {
                // The splash is recorded as soon as any round sees it, because it may be gone by
                // the time the main window shows.
                splashSeen |= forms.OfType<Splash>().Any(f => f.Visible);
                Main main = forms.OfType<Main>().FirstOrDefault(f => f.Visible);
                if (main == null || forms.Any(f => f is Splash && f.Visible)) return false;
                // The form is closed through Invoke, on its own thread.
                main.Invoke(new Action(main.Close));
                return true;
            });
            Assert.True(splashSeen);
        }

        [Fact]
        public void AMissingEngineIsShownAsAnInternalErrorAndTheProgramEnds()
        {
            string library = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommonLib", "FreeUploaderForFacebook.dll");
            File.Move(library, library + ".away");
            try
            {
                Start(forms =>
                {
                    ShowRetCodeForm error = forms.OfType<ShowRetCodeForm>().FirstOrDefault(f => f.Visible);
                    if (error == null) return false;
                    Assert.StartsWith("Dependent library not found", Ui.Find<Label>(error, "message").Text);
                    error.Invoke(new Action(error.Close));
                    return true;
                });
                // The program ended without ever opening a main window.
                Assert.Empty(Application.OpenForms.OfType<Main>());
            }
            finally
            {
                File.Move(library + ".away", library);
            }
        }
    }
}
