/*
 * A WPF window that edits the element rows and container rows of App.CurrentDoc before the
 * element-data-to-rooms run. Its lists bind to that document's two view models, so when Open
 * replaces CurrentDoc the window must rebind and reattach its callbacks. OK checks every row and
 * the tolerance, raises the request and closes; Save and Open write and read the rows as XML; each
 * Edit button opens EditRowDialog and applies its result only on OK. Closing flushes the context's
 * log and marks the document Executed.
 */
namespace RequestHandlers {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Microsoft.Win32;
    using RvRoomLink.DataModels;
    using RvRoomLink.ViewModels;

    // Element data to rooms: element rows (LinkedElementsViewModel) and container rows (ContainerParamViewModel)
    public partial class ContainedElementsWindow : Window {
        /// <summary>
        /// Static, so every instance of this window registers under the same id, and a later
        /// instance replaces the earlier entry in AddinContext's dictionary.
        /// </summary>
        private static Guid WindowId = Guid.NewGuid();
        public ContainedElementsWindow() {
            this.Closed += this.OnWindowClosed;
            this.InitializeComponent();
            // The bindings hold the current document object itself, which is why RebindData sets
            // them again after Open.
            this.DataContext = RvRoomLink.App.CurrentDoc;
            this.ElementLinksList.DataContext = RvRoomLink.App.CurrentDoc.LinkedElementsViewModel;
            this.ContainersList.DataContext = RvRoomLink.App.CurrentDoc.ContainerParamViewModel;
            this.AttachCallbacks();
        }
        private void AttachCallbacks() {
            // always this window's lists: the rows outlive a closed window
            RvRoomLink.App.CurrentDoc.LinkedElementsViewModel.IndexChanged = FlashElementLinkRow;
            RvRoomLink.App.CurrentDoc.ContainerParamViewModel.IndexChanged = FlashContainerRow;
            // Only a row with no action gets one, so each row receives it once; the delegate reads
            // App.CurrentDoc when it runs, so it refreshes whichever document is current at that
            // moment.
            foreach (BaseLinkBridge linkBridge in RvRoomLink.App.CurrentDoc.LinkedElementsViewModel.LinkBridgeCollection) {
                if (linkBridge.SelectionChangedAction == null) {
                    linkBridge.SelectionChangedAction = delegate() {
                        RvRoomLink.App.CurrentDoc.ContainerParamViewModel.RefreshContainers();
                    };
                }
            }
        }
        /// <summary>
        /// Bindings first, then the refreshes, then AttachCallbacks, so the rows of a loaded
        /// document also get the flash and selection callbacks.
        /// </summary>
        private void RebindData() {
            this.DataContext = RvRoomLink.App.CurrentDoc;
            this.ElementLinksList.DataContext = RvRoomLink.App.CurrentDoc.LinkedElementsViewModel;
            this.ContainersList.DataContext = RvRoomLink.App.CurrentDoc.ContainerParamViewModel;
            RvRoomLink.App.CurrentDoc.RefreshLinkBridges();
            RvRoomLink.App.CurrentDoc.RefreshElementLinks();
            RvRoomLink.App.CurrentDoc.RefreshBoundingElements();
            this.AttachCallbacks();
        }
        // Window Closed event
        void OnWindowClosed(object sender, EventArgs e) {
            // Flush writes and empties the shared log, so each close writes only what was logged
            // since the previous flush.
            AppServices.ErrorReporter.Flush(RvRoomLink.App.Context.Log);
            RvRoomLink.App.CurrentDoc.Executed = true;
        }
        // OK button: check the rows, then run the mapping
        void OkButton_Click(object sender, RoutedEventArgs e) {
            // The first incomplete row stops the click with a message; the window stays open and
            // nothing is raised.
            foreach (ElementLinkBridge linkBridge in RvRoomLink.App.CurrentDoc.LinkedElementsViewModel.LinkBridgeCollection) {
                if (linkBridge.SelectedLink == null || linkBridge.SelectedCat == null || linkBridge.SelectedPhase == null) {
                    MessageBox.Show(UiText.MissingBoundingInfoMessage());
                    return;
                }
            }
            foreach (BaseParameterBridge paramBridge in RvRoomLink.App.CurrentDoc.ContainerParamViewModel.ParamBridgeCollection) {
                if (paramBridge.SelectedTargetPhase == null) {
                    MessageBox.Show(UiText.MissingTargetPhaseMessage());
                    return;
                }
                // A placeholder source counts as no source, so only a real source parameter
                // requires a target.
                if (paramBridge.SelectedSourceParam != null && !paramBridge.SelectedSourceParam.IsPlaceholder && paramBridge.SelectedTargetParam == null) {
                    MessageBox.Show(UiText.MissingTargetParamMessage());
                    return;
                }
            }
            double tolerance;
            // The text must parse as a number in the current culture before anything is raised.
            if (!double.TryParse(RvRoomLink.App.CurrentDoc.OptionsModel.GuessTolerance, out tolerance)) {
                MessageBox.Show(UiText.InvalidToleranceMessage());
                return;
            }
            RvRoomLink.App.ExternalRequests.Raise(RevitHelpers.LabelSettings.ContainedElementsRequest);
            this.Close();
            // Close runs OnWindowClosed, which sets Executed to true; setting it to false
            // afterwards leaves false only after a close that raised the request.
            RvRoomLink.App.CurrentDoc.Executed = false;
        }
        // Save button: write the rows to an XML file
        void SaveFileButton_Click(object sender, RoutedEventArgs e) {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = UiText.DefaultFileName();
            dialog.Filter = UiText.XmlFileFilter();
            // GetValueOrDefault turns a dialog closed without a choice into false, so the rows are
            // saved only for a confirmed file name.
            if (dialog.ShowDialog().GetValueOrDefault() == true) {
                RvRoomLink.App.CurrentDoc.Save(dialog.FileName);
            }
        }
        // Open button: read the rows from an XML file
        void OpenFileButton_Click(object sender, RoutedEventArgs e) {
            // Set for the whole dialog and load, and cleared at the end whether the user cancels,
            // the load fails or the rows are replaced.
            RvRoomLink.App.IsRefreshing = true;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.FileName = UiText.DefaultFileName();
            dialog.Filter = UiText.XmlFileFilter();
            if (dialog.ShowDialog().GetValueOrDefault() == true) {
                DocData loaded = DocData.Load(dialog.FileName);
                // A null result leaves CurrentDoc and the window as they were.
                if (loaded == null) {
                    MessageBox.Show(UiText.LoadFailedMessage(), UiText.LoadFailedCaption(), MessageBoxButton.OK, MessageBoxImage.Error);
                } else {
                    RvRoomLink.App.CurrentDoc = loaded;
                    this.RebindData();
                    // Stores the loaded rows in the cache under the active document's key,
                    // replacing the rows kept there for it.
                    RvRoomLink.App.DocCache[RvRoomLink.App.DocKey(RvRoomLink.App.Context.ActiveDocument)] = RvRoomLink.App.CurrentDoc;
                }
            }
            RvRoomLink.App.IsRefreshing = false;
        }
        // Window SourceInitialized event
        void Window_SourceInitialized(object sender, EventArgs e) {
            // SourceInitialized follows creation of the window's native handle; Window_Closing
            // removes the entry again.
            RvRoomLink.App.Context.RegisterWindow(this, WindowId);
        }
        // Window Closing event
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            RvRoomLink.App.Context.UnregisterWindow(this, WindowId);
        }
        // Element row Add button
        void AddElementLinkButton_Click(object sender, RoutedEventArgs e) {
            RvRoomLink.App.CurrentDoc.LinkedElementsViewModel.AddElementLink();
            // Flashes the last item of the list after the row is added.
            DataFactory.BridgeExtensions.FlashListViewItem(ElementLinksList, ElementLinksList.Items.Count - 1, Colors.Green, 2, 2);
        }
        // Container row Add button
        void AddContainerButton_Click(object sender, RoutedEventArgs e) {
            RvRoomLink.App.CurrentDoc.ContainerParamViewModel.AddContainer();
            DataFactory.BridgeExtensions.FlashListViewItem(ContainersList, ContainersList.Items.Count - 1, Colors.Green, 2, 2);
        }
        // Element row Edit button
        void EditElementLinkButton_Click(object sender, RoutedEventArgs e) {
            // The clicked button's DataContext is the row it sits in.
            ElementLinkBridge linkBridge = (sender as Button).DataContext as ElementLinkBridge;
            EditRowViewModel editRow = DataFactory.RoomLinkExtensions.CreateElementLinkEditRow(linkBridge);
            DialogWindows.EditRowDialog dialog = new DialogWindows.EditRowDialog(editRow);
            dialog.Owner = this;
            // Applied only on OK; Cancel or closing the dialog leaves the row as it was.
            if (dialog.ShowDialog().GetValueOrDefault() == true) DataFactory.BridgeExtensions.ApplyEditRowToElementLink(linkBridge, editRow);
        }
        // Container row Edit button
        void EditContainerButton_Click(object sender, RoutedEventArgs e) {
            ContainerParameterBridge paramBridge = (sender as Button).DataContext as ContainerParameterBridge;
            EditRowViewModel editRow = DataFactory.RoomLinkExtensions.CreateContainerEditRow(paramBridge);
            DialogWindows.EditRowDialog dialog = new DialogWindows.EditRowDialog(editRow);
            dialog.Owner = this;
            if (dialog.ShowDialog().GetValueOrDefault() == true) DataFactory.BridgeExtensions.ApplyEditRowToContainer(paramBridge, editRow);
        }
        // Window Loaded event: the startup notice, until it is confirmed once
        void Window_Loaded(object sender, RoutedEventArgs e) {
            string key = UiText.StartupNoticeKey();
            // The marker file that TextInputDialog's OK button writes ends the notice for good.
            if (AppServices.AssemblyHelper.IsVerified(key) == true) { return;
            }
            DialogWindows.TextInputDialog dialog = new DialogWindows.TextInputDialog(key);
            dialog.Owner = this;
            // Modal; closing it without OK writes no marker, so the notice returns the next time
            // this window loads.
            dialog.ShowDialog();
        }
        /// <summary>
        /// Target of LinkedElementsViewModel.IndexChanged: flashes the element row at the given
        /// index.
        /// </summary>
        void FlashElementLinkRow(int index) {
            DataFactory.BridgeExtensions.FlashListViewItem(ElementLinksList, index, Colors.Green, 2, 2);
        }
        /// <summary>
        /// Target of ContainerParamViewModel.IndexChanged, for the container list.
        /// </summary>
        void FlashContainerRow(int index) {
            DataFactory.BridgeExtensions.FlashListViewItem(ContainersList, index, Colors.Green, 2, 2);
        }
    }
}
