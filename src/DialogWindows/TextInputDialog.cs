namespace DialogWindows {
    using System.Windows;

    // The startup notice; once confirmed, AssemblyHelper.IsVerified(key) holds and it is not shown again
    public partial class TextInputDialog : Window {
        private readonly string key;
        public TextInputDialog(string key) {
            this.key = key;
            this.InitializeComponent();
        }
        // OK button
        void OkButton_Click(object sender, RoutedEventArgs e) {
            AppServices.AssemblyHelper.SetVerified(this.key);
            this.DialogResult = true;
        }
    }
}
