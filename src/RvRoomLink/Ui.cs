/*
 * Runs the room-data-to-elements tool window. The window binds itself to App.CurrentDoc and binds
 * its two lists to that object's LinkModel and ParamModel. It wires the models' callbacks to row
 * flashes, and on OK it checks every row before raising the request that runs the mapping. Opening
 * a file replaces App.CurrentDoc, so RebindData must point every data context at the new object,
 * refresh its rows and reattach the callbacks before the document cache is updated. The window
 * registers with the add-in context on SourceInitialized and unregisters on Closing.
 */
namespace RequestHandlers {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Microsoft.Win32;
    using RvRoomLink.DataModels;
    using RvRoomLink.ViewModels;

    // Room data to elements: link rows (LinkModel), mapping rows (ParamModel) and the options
    public partial class Ui : Window {
        /// <summary>
        /// Static, so every Ui instance in the process shares one id for RegisterWindow and
        /// UnregisterWindow.
        /// </summary>
        private static Guid WindowId = Guid.NewGuid();
        /// <summary>
        /// The two lists get their own DataContext so their bindings resolve against LinkModel and
        /// ParamModel, while the rest of the window binds to the whole DocData.
        /// </summary>
        public Ui() {
            this.Closed += this.OnWindowClosed;
            this.InitializeComponent();
            this.DataContext = RvRoomLink.App.CurrentDoc;
            this.LinksList.DataContext = RvRoomLink.App.CurrentDoc.LinkModel;
            this.ParamsList.DataContext = RvRoomLink.App.CurrentDoc.ParamModel;
            this.AttachCallbacks();
        }
        /// <summary>
        /// Assigning IndexChanged with = rather than += leaves only the latest window's flash
        /// handlers on the models.
        /// </summary>
        private void AttachCallbacks() {
            // always this window's lists: the rows outlive a closed window
            RvRoomLink.App.CurrentDoc.LinkModel.IndexChanged = FlashLinkRow;
            RvRoomLink.App.CurrentDoc.ParamModel.IndexChanged = FlashParamRow;
            foreach (BaseLinkBridge linkBridge in RvRoomLink.App.CurrentDoc.LinkModel.LinkBridgeCollection) {
                // Rows that already carry an action keep it; only rows without one get the
                // delegate. The delegate reads App.CurrentDoc when it fires, so it refreshes
                // whichever document data is current at that moment.
                if (linkBridge.SelectionChangedAction == null) {
                    linkBridge.SelectionChangedAction = delegate() {
                        RvRoomLink.App.CurrentDoc.ParamModel.RefreshParams();
                    };
                }
            }
        }
        /// <summary>
        /// Called after a load has replaced App.CurrentDoc. The contexts are rebound first and the
        /// bridges, element links and bounding elements refreshed. AttachCallbacks runs last so the
        /// loaded models and their rows get this window's handlers.
        /// </summary>
        private void RebindData() {
            this.DataContext = RvRoomLink.App.CurrentDoc;
            this.LinksList.DataContext = RvRoomLink.App.CurrentDoc.LinkModel;
            this.ParamsList.DataContext = RvRoomLink.App.CurrentDoc.ParamModel;
            RvRoomLink.App.CurrentDoc.RefreshLinkBridges();
            RvRoomLink.App.CurrentDoc.RefreshElementLinks();
            RvRoomLink.App.CurrentDoc.RefreshBoundingElements();
            this.AttachCallbacks();
        }
        // Window Closed event
        void OnWindowClosed(object sender, EventArgs e) {
            // Runs on every close, whether from OK or not, so collected errors always reach the
            // context's log.
            AppServices.ErrorReporter.Flush(RvRoomLink.App.Context.Log);
            // Any close marks the data as executed; OkButton_Click sets it back to false after its
            // own Close.
            RvRoomLink.App.CurrentDoc.Executed = true;
        }
        // OK button: check the rows, then run the mapping
        void OkButton_Click(object sender, RoutedEventArgs e) {
            // Checks stop at the first failing row with a message and return, so nothing is raised
            // while any row is incomplete.
            foreach (BaseLinkBridge linkBridge in RvRoomLink.App.CurrentDoc.LinkModel.LinkBridgeCollection) {
                if (linkBridge.SelectedLink == null || linkBridge.SelectedPhase == null) {
                    MessageBox.Show(UiText.MissingLinkInfoMessage());
                    return;
                }
            }
            foreach (BaseParameterBridge paramBridge in RvRoomLink.App.CurrentDoc.ParamModel.ParamBridgeCollection) {
                if (paramBridge.SelectedTargetPhase == null) {
                    MessageBox.Show(UiText.MissingTargetPhaseMessage());
                    return;
                }
                // A placeholder source counts as no source, so a target parameter is demanded only
                // for a real source parameter.
                if (paramBridge.SelectedSourceParam != null && !paramBridge.SelectedSourceParam.IsPlaceholder && paramBridge.SelectedTargetParam == null) {
                    MessageBox.Show(UiText.MissingTargetParamMessage());
                    return;
                }
            }
            double tolerance;
            // Only checks that the option text parses as a double in the current culture: "100"
            // passes, "10 cm" shows the message and stops.
            if (!double.TryParse(RvRoomLink.App.CurrentDoc.OptionsModel.GuessTolerance, out tolerance)) {
                MessageBox.Show(UiText.InvalidToleranceMessage());
                return;
            }
            // The mapping is not run in this handler; it is raised as a request on
            // App.ExternalRequests.
            RvRoomLink.App.ExternalRequests.Raise(RevitHelpers.LabelSettings.RoomDataRequest);
            this.Close();
            // Must come after Close, because Close raises Closed, whose handler sets Executed to
            // true.
            RvRoomLink.App.CurrentDoc.Executed = false;
        }
        // Save button: write the rows to an XML file
        void SaveFileButton_Click(object sender, RoutedEventArgs e) {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = UiText.DefaultFileName();
            dialog.Filter = UiText.XmlFileFilter();
            // GetValueOrDefault turns a null dialog result into false, so only a confirmed dialog
            // writes a file.
            if (dialog.ShowDialog().GetValueOrDefault() == true) {
                RvRoomLink.App.CurrentDoc.Save(dialog.FileName);
            }
        }
        // Open button: read the rows from an XML file
        void OpenFileButton_Click(object sender, RoutedEventArgs e) {
            // Held true for the whole open, including a cancelled dialog, and cleared at the end
            // of the handler.
            RvRoomLink.App.IsRefreshing = true;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.FileName = UiText.DefaultFileName();
            dialog.Filter = UiText.XmlFileFilter();
            if (dialog.ShowDialog().GetValueOrDefault() == true) {
                DocData loaded = DocData.Load(dialog.FileName);
                // Load returns null for a file it cannot use, including one written by another
                // tool, as the tests show.
                if (loaded == null) {
                    MessageBox.Show(UiText.LoadFailedMessage(), UiText.LoadFailedCaption(), MessageBoxButton.OK, MessageBoxImage.Error);
                } else {
                    // Order matters: the new data becomes current, the window is rebound to it,
                    // and then it is stored under the active document's key so later openings of
                    // this document reuse the loaded rows.
                    RvRoomLink.App.CurrentDoc = loaded;
                    this.RebindData();
                    RvRoomLink.App.DocCache[RvRoomLink.App.DocKey(RvRoomLink.App.Context.ActiveDocument)] = RvRoomLink.App.CurrentDoc;
                }
            }
            RvRoomLink.App.IsRefreshing = false;
        }
        // Window SourceInitialized event
        void Window_SourceInitialized(object sender, EventArgs e) {
            // SourceInitialized is raised once the window's native handle exists, so registration
            // happens with a live window.
            RvRoomLink.App.Context.RegisterWindow(this, WindowId);
        }
        // Window Closing event
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            RvRoomLink.App.Context.UnregisterWindow(this, WindowId);
        }
        // Link row Add button
        void AddLinkButton_Click(object sender, RoutedEventArgs e) {
            RvRoomLink.App.CurrentDoc.LinkModel.AddLink();
            // Flashes index Count - 1, the row AddLink appended: with one row, Add gives two rows
            // and flashes index 1.
            DataFactory.BridgeExtensions.FlashListViewItem(LinksList, LinksList.Items.Count - 1, Colors.Green, 2, 2);
        }
        // Mapping row Add button
        void AddParamButton_Click(object sender, RoutedEventArgs e) {
            RvRoomLink.App.CurrentDoc.ParamModel.AddParam();
            DataFactory.BridgeExtensions.FlashListViewItem(ParamsList, ParamsList.Items.Count - 1, Colors.Green, 2, 2);
        }
        // Link row Edit button
        void EditLinkButton_Click(object sender, RoutedEventArgs e) {
            // The Edit button lives in a row template, so its DataContext is that row's bridge.
            LinkBridgeItem linkBridge = (sender as Button).DataContext as LinkBridgeItem;
            EditRowViewModel editRow = DataFactory.RoomLinkExtensions.CreateLinkEditRow(linkBridge);
            DialogWindows.EditRowDialog dialog = new DialogWindows.EditRowDialog(editRow);
            dialog.Owner = this;
            // Only a true dialog result applies the edited values back to the row.
            if (dialog.ShowDialog().GetValueOrDefault() == true) DataFactory.BridgeExtensions.ApplyEditRowToLink(linkBridge, editRow);
        }
        // Mapping row Edit button
        void EditParamButton_Click(object sender, RoutedEventArgs e) {
            ParameterBridgeItem paramBridge = (sender as Button).DataContext as ParameterBridgeItem;
            EditRowViewModel editRow = DataFactory.RoomLinkExtensions.CreateEditRow(paramBridge);
            DialogWindows.EditRowDialog dialog = new DialogWindows.EditRowDialog(editRow);
            dialog.Owner = this;
            if (dialog.ShowDialog().GetValueOrDefault() == true) DataFactory.BridgeExtensions.ApplyEditRowToItem(paramBridge, editRow);
        }
        // Window Loaded event: the startup notice, until it is confirmed once
        void Window_Loaded(object sender, RoutedEventArgs e) {
            string key = UiText.StartupNoticeKey();
            // Once the key is verified the handler returns; until then the notice dialog is shown
            // modally on every load.
            if (AppServices.AssemblyHelper.IsVerified(key) == true) { return;
            }
            DialogWindows.TextInputDialog dialog = new DialogWindows.TextInputDialog(key);
            dialog.Owner = this;
            dialog.ShowDialog();
        }
        /// <summary>
        /// Target of LinkModel.IndexChanged; it uses the same flash as the Add buttons.
        /// </summary>
        void FlashLinkRow(int index) {
            DataFactory.BridgeExtensions.FlashListViewItem(LinksList, index, Colors.Green, 2, 2);
        }
        void FlashParamRow(int index) {
            DataFactory.BridgeExtensions.FlashListViewItem(ParamsList, index, Colors.Green, 2, 2);
        }
    }
}
