/*
 * Starts the program. It hooks handlers for unhandled exceptions from any thread and from the UI
 * message loop, passes an optional scan range to discovery, and runs MainForm. Both handlers go to
 * ProcessUnhandledException, which logs the exception, offers Abort/Retry/Ignore and exits unless
 * Ignore is chosen. AssemblyVersion supplies the text shown in the main window title and the error
 * dialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Mivanix.EslControl
{
    static class Program
    {
        static public bool DebugMode;

        /// <summary>
        /// Windows Forms needs the UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Reached by exceptions that no handler catches on any thread.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(GlobalUnhandledExceptionHandler);
            // Reached by exceptions thrown inside the UI message loop. Registering it before
            // Application.Run routes them here.
            Application.ThreadException += GlobalThreadExceptionHandler;
            // The first argument is an address range to scan, e.g. "10.4.0.70-80", or one address.
            if (args.Length > 0) EBSDiscovery.ScanRange = args[0];

            // Set before the first form is created so that its controls use these settings.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }

        private static void GlobalUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            ProcessUnhandledException((Exception)e.ExceptionObject);
        }

        private static void GlobalThreadExceptionHandler(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            ProcessUnhandledException(e.Exception);
        }

        private static void ProcessUnhandledException(Exception ex)
        {
            // Defaults to Abort, so any path that shows no dialog ends with Application.Exit.
            DialogResult result = DialogResult.Abort;
            try
            {
                if (ex != null)
                {
                    Trace.WriteLine(ex.Message);
                    // The dialog appears only when a stack trace exists. Without one, the
                    // exception is logged and the program exits.
                    if (ex.StackTrace != null)
                    {
                        result = MessageBox.Show("Uncaught exception, please send this error to support@vendor.example\r\n"
                             + (ex.InnerException != null ? ex.InnerException.Message + "\r\n" : "")
                             + ex.StackTrace, "(" + AssemblyVersion + ") " + ex.Message,
                             MessageBoxButtons.AbortRetryIgnore);

                        // Logs each stack frame on its own trace line.
                        string[] arr = ex.StackTrace.Split('\n');
                        foreach (string str in arr) Trace.WriteLine(str);
                    }
                    if (ex.InnerException != null) Trace.WriteLine(ex.InnerException.Message);
                }
            }
            catch (Exception ex2)
            {
                // If showing or logging the details fails, a shorter box appears and the program
                // still exits.
                MessageBox.Show("Uncaught exception", ex2.Message);
            }

            // Retry exits just like Abort; only Ignore keeps the program running.
            if (result != DialogResult.Ignore)
                Application.Exit();
        }

        public static string AssemblyVersion
        {
            get
            {
                // Returns a nonempty AssemblyDescription attribute when one exists. Otherwise it
                // returns the assembly's file name without its extension, for example "EBSFinder"
                // for EBSFinder.exe.
                object[] o = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                if (o.Length > 0)
                {
                    AssemblyDescriptionAttribute c = (AssemblyDescriptionAttribute)o[0];
                    if (c.Description != "")
                    {
                        return c.Description;
                    }
                }
                return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }
    }
}
