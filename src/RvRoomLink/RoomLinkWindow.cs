/*
 * Drives the main window that links bounding elements to expanding containers for the current
 * document held in RvRoomLink.App.CurrentDoc. The constructor and RebindData point the window and
 * its two lists at that document's view models, and AttachCallbacks hooks the row-flash and
 * refresh delegates into them. Button handlers add or edit rows, save or load the document as XML,
 * and on OK check every row and the tolerance before raising the extend request. The two
 * SizeChanged handlers share the list width out among the columns, and a static id registers the
 * window with the app context while it is open.
 */
namespace RequestHandlers {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Microsoft.Win32;
    using RvRoomLink.DataModels;
    using RvRoomLink.ViewModels;
    using RvUtils.Controls;
public partial class RoomLinkWindow : Window {
        /// <summary>
        /// Static, so every instance of this window registers and unregisters under the same id.
        /// </summary>
        private static Guid WindowId = Guid.NewGuid();
        /// <summary>
        /// Each read builds a new button, so callers never share an instance.
        /// </summary>
        public static DualImageButton DefaultDualImageButton {
            get {
                return new DualImageButton();
            }
        }
        public RoomLinkWindow() {
            // Subscribed before anything else, so OnWindowClosed runs however the window is
            // closed.
            this.Closed += this.OnWindowClosed;
            this.InitializeComponent();
            this.DataContext = RvRoomLink.App.CurrentDoc;
            // The two lists get their own view models as DataContext, while the rest of the window
            // binds to the whole document.
            this.BoundingElementsList.DataContext = RvRoomLink.App.CurrentDoc.BoundingElementsViewModel;
            this.ExpandingContainersList.DataContext = RvRoomLink.App.CurrentDoc.ExpandingContainerViewModel;
            this.AttachCallbacks();
        }
[System.Reflection.Obfuscation(Exclude=false)]
        private void AttachCallbacks() {
            // Plain assignment, so calling this again replaces the earlier handler rather than
            // adding a second one.
            RvRoomLink.App.CurrentDoc.ExpandingContainerViewModel.IndexChanged = FlashExpandingContainerRow;
            RvRoomLink.App.CurrentDoc.BoundingElementsViewModel.IndexChanged = FlashBoundingElementRow;
            foreach (BaseLinkBridge linkBridge in RvRoomLink.App.CurrentDoc.BoundingElementsViewModel.LinkBridgeCollection) {
                // Only rows without an action get one, so rows that already have an action keep it
                // when this runs again.
                if (linkBridge.SelectionChangedAction == null) {
                    linkBridge.SelectionChangedAction = delegate() {
                        // Changing a bounding row's selection rebuilds the expanding container
                        // rows.
                        RvRoomLink.App.CurrentDoc.ExpandingContainerViewModel.RefreshExpandingContainers();
                    };
                }
            }
        }
[System.Reflection.Obfuscation(Exclude=false)]
        private void RebindData() {
            // Called after CurrentDoc is replaced by a loaded file, so every binding and callback
            // must be pointed at the new object.
            this.DataContext = RvRoomLink.App.CurrentDoc;
            this.BoundingElementsList.DataContext = RvRoomLink.App.CurrentDoc.BoundingElementsViewModel;
            this.ExpandingContainersList.DataContext = RvRoomLink.App.CurrentDoc.ExpandingContainerViewModel;
            RvRoomLink.App.CurrentDoc.RefreshLinkBridges();
            RvRoomLink.App.CurrentDoc.RefreshElementLinks();
            RvRoomLink.App.CurrentDoc.RefreshBoundingElements();
            // Callbacks are attached after the refreshes, so they land on the row bridges the
            // refreshes leave in place.
            this.AttachCallbacks();
        }
        // Window Closed event
        void OnWindowClosed(object sender, EventArgs e) {
            AppServices.ErrorReporter.Flush(RvRoomLink.App.Context.Log);
            // Close raises Closed at once, so after OK this true is overwritten by the false set
            // at the end of OkButton_Click; any other way of closing leaves Executed true.
            RvRoomLink.App.CurrentDoc.Executed = true;
        }
        // OK button: check the rows, then run the extension
        void OkButton_Click(object sender, RoutedEventArgs e) {
            // Checking stops at the first incomplete row: its message shows and the window stays
            // open.
            foreach (BoundingElementBridge boundingBridge in RvRoomLink.App.CurrentDoc.BoundingElementsViewModel.LinkBridgeCollection) {
                // A bounding row needs a link, a category and a phase; a missing phase shows the
                // same message.
                if (boundingBridge.SelectedLink == null || boundingBridge.SelectedCat == null) {
                    MessageBox.Show(UiText.MissingBoundingInfoMessage());
                    return;
                }
                if (boundingBridge.SelectedPhase == null) {
                    MessageBox.Show(UiText.MissingBoundingInfoMessage());
                    return;
                }
            }
            // Each expanding container row must also have a target phase.
            foreach (ExpandingContainerBridge expandingBridge in RvRoomLink.App.CurrentDoc.ExpandingContainerViewModel.ParamBridgeCollection) {
                if (expandingBridge.SelectedTargetPhase == null) {
                    MessageBox.Show(UiText.MissingTargetPhaseMessage());
                    return;
                }
            }
            string toleranceText = RvRoomLink.App.CurrentDoc.OptionsModel.GuessTolerance;
            double tolerance;
            // The tolerance text must parse as a double; a non-numeric value such as "abc" stops
            // the run here.
            if (!double.TryParse(toleranceText, out tolerance)) {
                MessageBox.Show(UiText.InvalidToleranceMessage());
                return;
            }
            // The request is raised only after all checks pass, and the window closes straight
            // after.
            RvRoomLink.App.ExternalRequests.Raise(RevitHelpers.LabelSettings.ExtendContainersRequest);
            this.Close();
            RvRoomLink.App.CurrentDoc.Executed = false;
        }
        // Bounding rows list: resize the columns with the list
        void BoundingElementsList_SizeChanged(object sender, SizeChangedEventArgs e) {
            ListView listView = sender as ListView;
            GridView gridView = listView.View as GridView;
            // Subtracts the scroll bar and fixed margins, then 25 more, clamped at zero; the four
            // text columns share what is left equally. For ActualWidth 800 and a 17-pixel scroll
            // bar: 800-17-10-65=708, 708-25=683, so each of columns 0 to 3 gets 170.75.
            double width = listView.ActualWidth - SystemParameters.VerticalScrollBarWidth
                        - 10
                        - 65;
            width = Math.Max(0, width - 25);
            double share = 0.25;
            gridView.Columns[0].Width = width * share;
            gridView.Columns[1].Width = width * share;
            gridView.Columns[2].Width = width * share;
            gridView.Columns[3].Width = width * share;
            // The last three columns keep a fixed width of 30.
            gridView.Columns[4].Width = 30;
            gridView.Columns[5].Width = 30;
            gridView.Columns[6].Width = 30;
        }
        // Expanding container rows list: resize the columns with the list
        void ExpandingContainersList_SizeChanged(object sender, SizeChangedEventArgs e) {
            ListView listView = sender as ListView;
            GridView gridView = listView.View as GridView;
            double width = listView.ActualWidth - SystemParameters.VerticalScrollBarWidth
                        - 10
                        - 65;
            double share = 0.5;
            // Here 245 is taken off instead, and columns 1 and 3 split the rest. With the same 800
            // and 17: 708-245=463, so each gets 231.5, beside the fixed 100 and 120 columns.
            width = Math.Max(0, width - 245);
            gridView.Columns[0].Width = 100;
            gridView.Columns[1].Width = width * share;
            gridView.Columns[2].Width = 120;
            gridView.Columns[3].Width = width * share;
            gridView.Columns[4].Width = 30;
            gridView.Columns[5].Width = 30;
            gridView.Columns[6].Width = 30;
        }
        // Save button: write the rows to an XML file
        void SaveFileButton_Click(object sender, RoutedEventArgs e) {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = UiText.DefaultFileName();
            dialog.Filter = UiText.XmlFileFilter();
            // A cancelled dialog returns null or false, and nothing is written.
            if (dialog.ShowDialog().GetValueOrDefault() == true) {
                RvRoomLink.App.CurrentDoc.Save(dialog.FileName);
            }
        }
        // Open button: read the rows from an XML file
        void OpenFileButton_Click(object sender, RoutedEventArgs e) {
            // The flag stays set while the dialog is open and any load runs, and is cleared at the
            // end whether or not a file was loaded.
            RvRoomLink.App.IsRefreshing = true;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.FileName = UiText.DefaultFileName();
            dialog.Filter = UiText.XmlFileFilter();
            if (dialog.ShowDialog().GetValueOrDefault() == true) {
                DocData loaded = DocData.Load(dialog.FileName);
                // A null result means the file could not be read; the current document is kept and
                // an error box is shown.
                if (loaded == null) {
                    MessageBox.Show(UiText.LoadFailedMessage(), UiText.LoadFailedCaption(), MessageBoxButton.OK, MessageBoxImage.Error);
                } else {
                    RvRoomLink.App.CurrentDoc = loaded;
                    this.RebindData();
                    // The loaded document also replaces the cache entry for the active document,
                    // so a later lookup finds it and not the old one.
                    RvRoomLink.App.DocCache[RvRoomLink.App.DocKey(RvRoomLink.App.Context.ActiveDocument)] = RvRoomLink.App.CurrentDoc;
                }
            }
            RvRoomLink.App.IsRefreshing = false;
        }
        // Window SourceInitialized event
        void Window_SourceInitialized(object sender, EventArgs e) {
            // Registration waits until the window handle exists, and Window_Closing undoes it.
            RvRoomLink.App.Context.RegisterWindow(this, WindowId);
        }
        // Window Closing event
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            RvRoomLink.App.Context.UnregisterWindow(this, WindowId);
        }
        // Expanding container row Edit button
        void EditContainerButton_Click(object sender, RoutedEventArgs e) {
            ExpandingContainerBridge expandingBridge = (sender as Button).DataContext as ExpandingContainerBridge;
            EditRowViewModel editRow = DataFactory.RoomLinkExtensions.CreateExpandingEditRow(expandingBridge);
            DialogWindows.EditRowDialog dialog = new DialogWindows.EditRowDialog(editRow);
            dialog.Owner = this;
            // Edits reach the row only when the dialog returns true; cancelling leaves the bridge
            // unchanged.
            if (dialog.ShowDialog().GetValueOrDefault() == true) DataFactory.BridgeExtensions.ApplyEditRowToExpanding(expandingBridge, editRow);
        }
        // Bounding row Add button
        void AddElementButton_Click(object sender, RoutedEventArgs e) {
            RvRoomLink.App.CurrentDoc.BoundingElementsViewModel.AddBoundingElement();
            // The new row is the last item, so Count-1 is its index, and it is flashed green.
            int lastIndex = BoundingElementsList.Items.Count - 1;
            DataFactory.BridgeExtensions.FlashListViewItem(BoundingElementsList, lastIndex, Colors.Green, 2, 2);
        }
        // Expanding container row Add button
        void AddContainerButton_Click(object sender, RoutedEventArgs e) {
            RvRoomLink.App.CurrentDoc.ExpandingContainerViewModel.AddExpandingContainer();
            int lastIndex = ExpandingContainersList.Items.Count - 1;
            DataFactory.BridgeExtensions.FlashListViewItem(ExpandingContainersList, lastIndex, Colors.Green, 2, 2);
        }
        // Bounding row Edit button
        void EditBoundingButton_Click(object sender, RoutedEventArgs e) {
            BoundingElementBridge boundingBridge = (sender as Button).DataContext as BoundingElementBridge;
            EditRowViewModel editRow = DataFactory.RoomLinkExtensions.CreateBoundingEditRow(boundingBridge);
            DialogWindows.EditRowDialog dialog = new DialogWindows.EditRowDialog(editRow);
            dialog.Owner = this;
            if (dialog.ShowDialog().GetValueOrDefault() == true) DataFactory.BridgeExtensions.ApplyEditRowToBounding(boundingBridge, editRow);
        }
        // Window Loaded event: the startup notice, until it is confirmed once
        void Window_Loaded(object sender, RoutedEventArgs e) {
            string key = UiText.StartupNoticeKey();
            // Once the key counts as verified the window opens with no notice; otherwise the
            // notice dialog shows on every load.
            if (AppServices.AssemblyHelper.IsVerified(key) == true) { return;
            }
            DialogWindows.TextInputDialog dialog = new DialogWindows.TextInputDialog(key);
            dialog.Owner = this;
            dialog.ShowDialog();
        }
        /// <summary>
        /// Set as the expanding view model's IndexChanged callback, so the view model can flash the
        /// row at a given index.
        /// </summary>
        void FlashExpandingContainerRow(int index) {
            DataFactory.BridgeExtensions.FlashListViewItem(ExpandingContainersList, index, Colors.Green, 2, 2);
        }
        void FlashBoundingElementRow(int index) {
            DataFactory.BridgeExtensions.FlashListViewItem(BoundingElementsList, index, Colors.Green, 2, 2);
        }
    }
}
