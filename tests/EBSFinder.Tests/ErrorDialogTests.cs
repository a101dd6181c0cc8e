/*
 * Checks the program's handler for uncaught exceptions, a private static ProcessUnhandledException
 * found by reflection on the Program type in MainForm's assembly. It opens a modal dialog, which a
 * WinForms timer answers. Ignore must leave the shown window visible, and Abort must close it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Mivanix.EslControl;
using Xunit;

namespace EBSFinder.Tests
{
    public class ErrorDialogTests
    {
        [Fact]
        public void IgnoreKeepsTheProgramRunningAndAbortEndsIt()
        {
            Form window = new Form();
            window.Show();
            Assert.Contains("boom", Answer(DialogResult.Ignore));
            Assert.True(window.Visible);
            Assert.Contains("boom", Answer(DialogResult.Abort));
            Assert.False(window.Visible);
        }

        /// <summary>Hands an uncaught exception to the program and answers its dialog.</summary>
        static string Answer(DialogResult answer)
        {
            string title = null;
            // A Forms timer ticks on this thread, so it can fire only while the handler's modal
            // dialog pumps messages. It checks every 200 ms until a modal form is open.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog == null)
                    return;
                timer.Stop();
                title = dialog.Text;
                // Setting DialogResult on a modal form closes it, which lets the handler's call
                // return.
                dialog.DialogResult = answer;
            };
            timer.Start();
            try
            {
                throw new InvalidOperationException("boom"); // with a stack trace, as an uncaught one has
            }
            catch (Exception ex)
            {
                Harness.Call(typeof(MainForm).Assembly.GetType("Mivanix.EslControl.Program"), null, "ProcessUnhandledException", ex);
            }
            return title;
        }
    }
}
