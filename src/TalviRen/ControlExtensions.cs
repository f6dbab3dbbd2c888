/*
 * Runs an action on a control's UI thread: from another thread it goes through Invoke, which
 * blocks until the action finishes, and on the UI thread it runs directly.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace TalviRen
{
    public static class ControlExtensions
    {
        public static void InvokeIfRequired(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                // On a disposed control the action is silently dropped.
                if (!control.IsDisposed)
                {
                    try
                    {
                        control.Invoke(action);
                    }
                    catch (InvalidOperationException)
                    {
                        Trace.WriteLine("Invoke on disposed control");
                        // Ignore - this can happen if the control gets disposed after the InvokeRequired check.
                    }
                }
            }
            else
            {
                action();
            }
        }
    }
}
