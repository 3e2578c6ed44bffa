namespace DialogWindows {
    using System.Windows;
    using RvRoomLink.ViewModels;

    // A row's filter, element count and combine settings; the caller applies them on OK
    public partial class EditRowDialog : Window {
        public EditRowDialog(EditRowViewModel editRow) {
            this.InitializeComponent();
            this.DataContext = editRow;
        }
        // OK button
        void OkButton_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = true;
        }
        // Cancel button
        void CancelButton_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
        }
    }
}
