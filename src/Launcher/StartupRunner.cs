/*
 * Starts the Windows Forms app. It shows an optional splash image, builds the main form and hands
 * it the splash, then runs the message loop on that form. If a splash cannot be created, startup
 * goes on without one. If building the form fails, the splash is closed; for most exceptions an
 * internal-error dialog is shown first, and the method returns without entering the loop.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;

using FreeUploaderForFacebook;
using FreeUploaderForFacebook.Properties;

namespace Launcher
{
    internal static class StartupRunner
    {
        internal static void RunApplication()
        {
            // These settings must come before any window exists, so they run ahead of the splash;
            // SetCompatibleTextRenderingDefault throws once a window has been created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The assembly name keys the splash and the program page lookup.
            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            Main main = null;
            Splash splash = null;

            // Any failure loading the splash image is swallowed, leaving splash null; every later
            // use checks for null.
            try
            {
                splash = Splash.ShowSplash
                    (assemblyName, new Bitmap(Assembly.GetAssembly(typeof(CommonData)).GetManifestResourceStream("DVDVideoSoft.Resources.SmallSplash.png")));
            }
            catch
            {
            }

            try
            {
                main = new Main();
                main.SetSplash(splash);
            }
            catch (CaughtAndHandledException)
            {
                // This exception type needs no dialog here, so only the splash is closed before
                // returning.
                if (splash != null)
                {
                    splash.Close();
                }

                return;
            }
            catch (Exception ex)
            {
                // Any other construction failure shows its message modally, then falls through:
                // main stays null, so the splash is closed below.
                ShowRetCodeForm showRetCode = new ShowRetCodeForm(
                    null, ex.Message, ShowRetCodeForm.Mode.InternalError);

                showRetCode.ProgramPageUrlSubstring = Programs.GetProgramPageUrlSubstring(assemblyName);
                showRetCode.Icon = FreeUploaderForFacebook.Properties.Resources.MainIcon;

                showRetCode.ShowModal(null);
            }

            // Application.Run blocks until the main form closes; the splash was already passed to
            // Main, so this path does not close it.
            if (main != null)
            {
                Application.Run(main);
                return;
            }

            if (splash != null)
            {
                splash.Close();
                splash = null;
            }
        }
    }
}
