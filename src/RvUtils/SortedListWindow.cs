/*
 * Shows the context's ResultsItems in ResultsList, sorted by the given SortDescriptions. The sorts
 * are added to the collection's default view, which WPF shares among bindings to the same
 * collection.
 */
namespace RvUtils {
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Data;

    // The results of a run, one line per element, sorted as the run asks
    public partial class SortedListWindow : Window {
        public SortedListWindow(AddinCore.AddinContext context, List<SortDescription> sortDescriptions, string title) {
            this.InitializeComponent();
            // A null title falls back to the context's AppName.
            this.Title = title ?? context.AppName;
            this.ResultsList.ItemsSource = context.ResultsItems;
            ICollectionView view = CollectionViewSource.GetDefaultView(context.ResultsItems);
            // A null list leaves the items in collection order.
            if (sortDescriptions != null) {
                foreach (SortDescription sortDescription in sortDescriptions) {
                    view.SortDescriptions.Add(sortDescription);
                }
            }
        }
        // Close button
        void CloseButton_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
    }
}
