// Replacement for the extension methods of the maker's xEngine.Framework library that the
// updater calls on its form, its progress bar and its progress box.
using AsyncTypes;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace xEngine.Framework
{
    public static class ControlExtensions
    {
        /// <summary>Runs action with the control on the control's UI thread.</summary>
        public static void InvokeIfRequired<T>(this T control, Action<T> action) where T : ISynchronizeInvoke
        {
            if (control.InvokeRequired)
                control.Invoke(action, new object[] { control });
            else
                action(control);
        }

        /// <summary>Shows 0 of max.</summary>
        public static void Reset(this ProgressBar bar, int max)
        {
            bar.Value = 0;
            bar.Maximum = max;
        }

        /// <summary>Shows done of total.</summary>
        public static void Inc(this ProgressBar bar, State state, string msg, long total, long done)
        {
            bar.Maximum = (int)Math.Max(total, 0);
            bar.Value = (int)Math.Min(Math.Max(done, 0), bar.Maximum);
        }

        /// <summary>Appends the line to the log file and to the box, red for an error.</summary>
        public static void RtbAdd(this RichTextBox rtb, string text, string logFile, bool error = false)
        {
            File.AppendAllText(logFile, text + Environment.NewLine);
            if (error)
                rtb.SelectionColor = Color.Red;

            rtb.AppendText(text);
            rtb.AppendText(Environment.NewLine);
            rtb.ScrollToCaret();
            rtb.Refresh();
        }
    }
}
