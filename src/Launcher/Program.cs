/*
 * Starts the application on an STA thread through StartupRunner.RunApplication.
 */
using System;

namespace Launcher
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            StartupRunner.RunApplication();
        }
    }
}
