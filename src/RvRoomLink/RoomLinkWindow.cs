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
        private static Guid WindowId = Guid.NewGuid();
        public static DualImageButton DefaultDualImageButton {
            get {
                return new DualImageButton();
            }
        }
        public RoomLinkWindow() {
            this.Closed += this.OnWindowClosed;
            this.InitializeComponent();
            this.DataContext = RvRoomLink.App.CurrentDoc;
            this.BoundingElementsList.DataContext = RvRoomLink.App.CurrentDoc.BoundingElementsViewModel;
            this.ExpandingContainersList.DataContext = RvRoomLink.App.CurrentDoc.ExpandingContainerViewModel;
            this.AttachCallbacks();
        }
[System.Reflection.Obfuscation(Exclude=false)]
        private void AttachCallbacks() {
            RvRoomLink.App.CurrentDoc.ExpandingContainerViewModel.IndexChanged = FlashExpandingContainerRow;
            RvRoomLink.App.CurrentDoc.BoundingElementsViewModel.IndexChanged = FlashBoundingElementRow;
            foreach (BaseLinkBridge key in RvRoomLink.App.CurrentDoc.BoundingElementsViewModel.LinkBridgeCollection) {
                if ((key.SelectionChangedAction == null)) {
                    key.SelectionChangedAction = delegate()  {
                        RvRoomLink.App.CurrentDoc.ExpandingContainerViewModel.RefreshExpandingContainers();
                    };
                }
            }
        }
[System.Reflection.Obfuscation(Exclude=false)]
        private void RebindData() {
            this.DataContext = RvRoomLink.App.CurrentDoc;
            this.BoundingElementsList.DataContext = RvRoomLink.App.CurrentDoc.BoundingElementsViewModel;
            this.ExpandingContainersList.DataContext = RvRoomLink.App.CurrentDoc.ExpandingContainerViewModel;
            RvRoomLink.App.CurrentDoc.RefreshLinkBridges();
            RvRoomLink.App.CurrentDoc.RefreshElementLinks();
            RvRoomLink.App.CurrentDoc.RefreshBoundingElements();
            this.AttachCallbacks();
        }
        // Window Closed 이벤트
        void OnWindowClosed( object a, EventArgs b) {
            AppServices.ErrorReporter.Flush( RvRoomLink.App.Context.Log );
            RvRoomLink.App.CurrentDoc.Executed = true;
        }
        // Link Mapping Execution 버튼 클릭 이벤트
        void OkButton_Click( object a, RoutedEventArgs b) {
            foreach (BoundingElementBridge w in RvRoomLink.App.CurrentDoc.BoundingElementsViewModel.LinkBridgeCollection) {
                if (((w.SelectedLink == null) || (w.SelectedCat == null))) {
                    MessageBox.Show(UiText.MissingBoundingInfoMessage());
                    return;
                }
                if ((w.SelectedPhase == null)) {
                    MessageBox.Show(UiText.MissingBoundingInfoMessage());
                    return;
                }
            }
            foreach (ExpandingContainerBridge z in RvRoomLink.App.CurrentDoc.ExpandingContainerViewModel.ParamBridgeCollection) {
                if ((z.SelectedTargetPhase == null)) {
                    MessageBox.Show(UiText.MissingTargetPhaseMessage());
                    return;
                }
            }
            String v = RvRoomLink.App.CurrentDoc.OptionsModel.GuessTolerance;
            double cg;
            if (!(double.TryParse(v, out cg))) {
                MessageBox.Show(UiText.InvalidToleranceMessage());
                return;
            }
            RvRoomLink.App.ExternalRequests.Raise(RevitHelpers.LabelSettings.ExtendContainersRequest);
            this.Close();
            RvRoomLink.App.CurrentDoc.Executed = false;
        }
        // Link Boundnd 리스트뷰 Resize Mehtod
        void BoundingElementsList_SizeChanged( object a, SizeChangedEventArgs b) {
            ListView c = ( a as ListView);
            GridView d = ( c.View as GridView);
            double e = (((c.ActualWidth - SystemParameters.VerticalScrollBarWidth) 
                        - 10) 
                        - 65);
            e = Math.Max(0, (e - 25));
            double f = 0.25;
            double g = 0.25;
            double h = 0.25;
            double i = 0.25;
            d.Columns[0].Width = (e * f);
            d.Columns[1].Width = (e * g);
            d.Columns[2].Width = (e * h);
            d.Columns[3].Width = (e * i);
            d.Columns[4].Width = 30;
            d.Columns[5].Width = 30;
            d.Columns[6].Width = 30;
        }
        // Expanding Container 리스트뷰 Resize Mehtod
        void ExpandingContainersList_SizeChanged( object a, SizeChangedEventArgs b) {
            ListView c = ( a as ListView);
            GridView d = ( c.View as GridView);
            double e = (((c.ActualWidth - SystemParameters.VerticalScrollBarWidth) 
                        - 10) 
                        - 65);
            double f = 0.5;
            e = Math.Max(0, (e - 245));
            d.Columns[0].Width = 100;
            d.Columns[1].Width = (e * f);
            d.Columns[2].Width = 120;
            d.Columns[3].Width = (e * f);
            d.Columns[4].Width = 30;
            d.Columns[5].Width = 30;
            d.Columns[6].Width = 30;
        }
        // 매핑 XML 저장 버튼 클릭 이벤트
        void SaveFileButton_Click( object a, RoutedEventArgs b) {
            SaveFileDialog c = new SaveFileDialog();
            c.FileName = UiText.DefaultFileName();
            c.Filter = UiText.XmlFileFilter();
            if ((c.ShowDialog().GetValueOrDefault() == true)) {
                RvRoomLink.App.CurrentDoc.Save(c.FileName);
            }
        }
        // 매핑 XML Load 버튼 클릭 이벤트
        void OpenFileButton_Click( object a, RoutedEventArgs b) {
            RvRoomLink.App.IsRefreshing = true;
            OpenFileDialog c = new OpenFileDialog();
            c.FileName = UiText.DefaultFileName();
            c.Filter = UiText.XmlFileFilter();
            if ((c.ShowDialog().GetValueOrDefault() == true)) {
                DocData e = DocData.Load(c.FileName);
                if ((e == null)) {
                    String h = UiText.LoadFailedMessage();
                    MessageBox.Show(h, UiText.LoadFailedCaption(), MessageBoxButton.OK, MessageBoxImage.Error);
                } else {
                    RvRoomLink.App.CurrentDoc = e;
                    this.RebindData();
                    RvRoomLink.App.DocCache[RvRoomLink.App.DocKey(RvRoomLink.App.Context.ActiveDocument)] = RvRoomLink.App.CurrentDoc;
                }
            }
            RvRoomLink.App.IsRefreshing = false;
        }
        // Window SourceInitialized Event 이벤트
        void Window_SourceInitialized( object a, EventArgs b) {
            RvRoomLink.App.Context.RegisterWindow( this, WindowId);
        }
        // Window Closing Event 이벤트
        void Window_Closing( object a, System.ComponentModel.CancelEventArgs b) {
            RvRoomLink.App.Context.UnregisterWindow( this, WindowId);
        }
        // Change Parameter Value Button Click Event
        void EditContainerButton_Click( object a, RoutedEventArgs b) {
            ExpandingContainerBridge c = (( a as Button).DataContext as ExpandingContainerBridge);
            EditRowViewModel d = DataFactory.RoomLinkExtensions.CreateExpandingEditRow( c);
            DialogWindows.EditRowDialog e = new DialogWindows.EditRowDialog( d);
            e.Owner = this;
            if ((e.ShowDialog().GetValueOrDefault() == true)) DataFactory.BridgeExtensions.ApplyEditRowToExpanding( c, d);
        }
        // Element ADD Button Click Event
        void AddElementButton_Click( object a, RoutedEventArgs b) {
            RvRoomLink.App.CurrentDoc.BoundingElementsViewModel.AddBoundingElement();
            Int32 c = (BoundingElementsList.Items.Count - 1);
            DataFactory.BridgeExtensions.FlashListViewItem( BoundingElementsList, c, Colors.Green, 2, 2);
        }
        // Expanding Container ADD Button Click Event
        void AddContainerButton_Click( object a, RoutedEventArgs b) {
            RvRoomLink.App.CurrentDoc.ExpandingContainerViewModel.AddExpandingContainer();
            Int32 c = (ExpandingContainersList.Items.Count - 1);
            DataFactory.BridgeExtensions.FlashListViewItem( ExpandingContainersList, c, Colors.Green, 2, 2);
        }
        // Link Bounding Data Edit Button Click Event
        void EditBoundingButton_Click( object a, RoutedEventArgs b) {
            BoundingElementBridge c = (( a as Button).DataContext as BoundingElementBridge);
            EditRowViewModel d = DataFactory.RoomLinkExtensions.CreateBoundingEditRow( c);
            DialogWindows.EditRowDialog e = new DialogWindows.EditRowDialog( d);
            e.Owner = this;
            if ((e.ShowDialog().GetValueOrDefault() == true)) DataFactory.BridgeExtensions.ApplyEditRowToBounding( c, d);
        }
        // Window Loaded 이벤트
        void Window_Loaded( object a, RoutedEventArgs b) {
            String c = UiText.StartupNoticeKey();
            if ((AppServices.AssemblyHelper.IsVerified(c) == true)) { return;
            }
            DialogWindows.TextInputDialog d = new DialogWindows.TextInputDialog(c);
            d.Owner = this;
            d.ShowDialog();
        }
        void FlashExpandingContainerRow(int index) {
            DataFactory.BridgeExtensions.FlashListViewItem( ExpandingContainersList, index, Colors.Green, 2, 2);
        }
        void FlashBoundingElementRow(int index) {
            DataFactory.BridgeExtensions.FlashListViewItem( BoundingElementsList, index, Colors.Green, 2, 2);
        }
    }
}
