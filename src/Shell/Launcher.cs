/*
 * Starts the program: it tries to show a splash image taken from an embedded resource, builds the
 * main form and hands it that splash, then runs the message loop on the form. If the form can't be
 * built, it closes the splash or shows an error report.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using AlnoZa.Utils;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using System.Drawing;
using FreeUploaderForFacebook;

namespace Shell
{
	internal static class Launcher
	{
		internal static void RunApplication()
		{
			Application.EnableVisualStyles();
			// This must run before any window is created, so it comes ahead of the splash.
			Application.SetCompatibleTextRenderingDefault( false );
			
			string resName = Assembly.GetExecutingAssembly().GetName().Name;

			Main mainForm = null;

			Splash splash = null;
			// Splash errors are swallowed, so startup goes on with a null splash.
			try
			{
				splash = Splash.ShowSplash( resName,
					new Bitmap( typeof(FreeUploaderForFacebook.Main).Assembly.GetManifestResourceStream( resName + FreeUploaderForFacebook.Resources.ProductInfo.SplashScreen.EmbeddedResourceName ) ) );
			}
			catch
			{
			}
			try
			{
				mainForm = new Main();
				mainForm.SetSplash(splash);
			}
			catch ( CaughtAndHandledException )
			{
				if ( splash != null )
				{
					splash.Close();
				}
				mainForm = null;
			}
			catch ( Exception error )
			{
				ErrorReportForm form = new ErrorReportForm( null, error.Message );
				form.ProgramPageUrlSubstring = Programs.GetProgramPageUrlSubstring( resName );
				form.Icon = FreeUploaderForFacebook.Properties.Resources.FormIcon;
				form.ShowModal( null );
			}
			// A null form here means construction failed, so the splash is closed instead of being
			// run.
			if ( mainForm != null )
			{
				Application.Run( mainForm );
			}
			else
			{
				if ( splash != null )
				{
					splash.Close();
				}
			}
		}
	}
}
