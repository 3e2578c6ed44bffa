using AddinCore;

namespace RvUtils.Components
{
    public enum ExecutionResult { Continue, Cancelled }

    /// <summary>
    /// Follows a run; a cancelled run stops at its next step.
    /// </summary>
    public class ProgressMonitor
    {
        private bool cancelled;

        public void Setup(AddinContext context, string title, int maximum, string status, object owner, object icon)
        {
            cancelled = false;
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
            return cancelled ? ExecutionResult.Cancelled : ExecutionResult.Continue;
        }

        public void ResetWindow()
        {
            cancelled = false;
        }
    }
}
