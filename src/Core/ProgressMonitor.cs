using System.Runtime.CompilerServices;
using AddinCore;

namespace RvUtils.Components
{
    public enum ExecutionResult { Continue, Cancelled }

    /// <summary>
    /// Follows a run in a progress window; a cancelled run stops at its next step.
    /// What names a WPF type runs only while a window is open.
    /// </summary>
    public class ProgressMonitor
    {
        private bool cancelled;
        private object window; // the ProgressWindow while a run shows one

        public void Setup(AddinContext context, string title, int maximum, string status, object owner, object icon)
        {
            ResetWindow();
            OpenWindow(title, maximum, status);
        }

        public bool HasCancelled()
        {
            return cancelled;
        }

        public void Cancel()
        {
            cancelled = true;
        }

        public ExecutionResult UpdateStatus(string status)
        {
            if (window != null) StepWindow(status);
            return cancelled ? ExecutionResult.Cancelled : ExecutionResult.Continue;
        }

        public void ResetWindow()
        {
            if (window != null) CloseWindow();
            cancelled = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenWindow(string title, int maximum, string status)
        {
            var progressWindow = new ProgressWindow(title, maximum, status, Cancel);
            progressWindow.Show();
            window = progressWindow;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StepWindow(string status)
        {
            ((ProgressWindow)window).Step(status);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseWindow()
        {
            ((ProgressWindow)window).Close();
            window = null;
        }
    }
}
