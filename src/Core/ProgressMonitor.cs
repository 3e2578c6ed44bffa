using AddinCore;

namespace RvUtils.Components
{
    public enum ExecutionResult { Continue, Cancelled }

    /// <summary>
    /// Follows a run's progress; a cancelled run stops at its next step.
    /// </summary>
    public class ProgressMonitor
    {
        private bool cancelled;

        public string Title { get; private set; }
        public string Status { get; private set; }
        public int Maximum { get; private set; }
        public int Value { get; private set; }

        public void Setup(AddinContext context, string title, int maximum, string status, object owner, object icon)
        {
            Title = title;
            Maximum = maximum;
            Status = status;
            Value = 0;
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
            Status = status;
            Value++;
            return cancelled ? ExecutionResult.Cancelled : ExecutionResult.Continue;
        }

        public void ResetWindow()
        {
            Setup(null, null, 0, null, null, null);
        }
    }
}
