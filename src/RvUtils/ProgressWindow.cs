namespace RvUtils {
    using System;
    using System.Windows;
    using System.Windows.Threading;

    // The progress of a run, opened by ProgressMonitor.Setup; Cancel stops the run at its next step
    public partial class ProgressWindow : Window {
        private readonly Action cancel;
        public ProgressWindow(string title, int maximum, string status, Action cancel) {
            this.cancel = cancel;
            this.InitializeComponent();
            this.Title = title;
            this.Bar.Maximum = maximum;
            this.StatusText.Text = status;
        }
        // One step of the run: the bar moves, the status shows, and the window handles its input (a Cancel click)
        public void Step(string status) {
            this.Bar.Value += 1;
            this.StatusText.Text = status;
            this.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }
        // Cancel button
        void CancelButton_Click(object sender, RoutedEventArgs e) {
            this.cancel();
        }
    }
}
