/*
 * Represents one row of the bounding-element list kept in
 * BoundingElementsViewModel.LinkBridgeCollection, adding a category choice to the link, phase and
 * filter selections inherited from BaseLinkBridge. The constructor narrows the offered categories
 * to those in LabelSettings.BoundingCategoryIds and wires the delete and duplicate commands to
 * methods that edit that shared collection through App.CurrentDoc. Duplication copies the row's
 * lists and then re-selects matching items by name, with App.IsRefreshing raised meanwhile.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using RevitHelpers;
using RvRoomLink.ViewModels;


namespace RvRoomLink.DataModels
{
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class BoundingElementBridge : BaseLinkBridge
    {
        private ObservableCollection<CatItem> _catCollection;
        private CatItem _selectedCat;

        /// <summary>
        /// PropertyChanged is raised only when a different collection instance is assigned; changes
        /// inside the collection are reported by ObservableCollection's own CollectionChanged.
        /// </summary>
        public ObservableCollection<CatItem> CatCollection
        {
            get => _catCollection;
            set
            {
                if (value != _catCollection)
                {
                    _catCollection = value;
                    OnPropertyChanged(nameof(CatCollection));
                }
            }
        }

        public CatItem SelectedCat
        {
            get => _selectedCat;
            set
            {
                if (_selectedCat != value)
                {
                    _selectedCat = value;
                    OnPropertyChanged(nameof(SelectedCat));
                }
            }
        }
        
        /// <summary>
        /// XmlIgnore keeps both commands out of XML serialization, so a row built by the
        /// parameterless constructor has no commands until they are assigned.
        /// </summary>
        [XmlIgnore]
        public ICommand DuplicateCommand { get; set; }
        
        [XmlIgnore]
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Public parameterless constructor for XmlSerializer; it sets no collections and no
        /// commands.
        /// </summary>
        public BoundingElementBridge()
        {
        }

        public BoundingElementBridge(ObservableCollection<CatItem> catData, ObservableCollection<LinkItem> rvLinks)
        {
            Links = rvLinks; // Explicitly set Links first
            // Only categories whose IdInt is in LabelSettings.BoundingCategoryIds are kept, placed
            // in a new collection so catData itself is not changed.
            CatCollection = new ObservableCollection<CatItem>(catData.
                Where(x => LabelSettings.BoundingCategoryIds.Contains(x.IdInt)));
            
            DeleteCommand = new AppServices.RelayCommand(DeleteBridge, o => true);
            DuplicateCommand = new AppServices.RelayCommand(DuplicateBridge, o => true);
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public void DeleteBridge(object obj)
        {
            // The check counts the whole collection, not the passed row: with one row left nothing
            // is removed, whichever row was asked for.
            if (App.CurrentDoc.BoundingElementsViewModel.LinkBridgeCollection.Count == 1)
            {
                const string message = "You need to have at least one linked element to be included";
                MessageBox.Show(message, null, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                // An argument that is not a BoundingElementBridge becomes null, and Remove then
                // finds nothing to remove.
                var bridge = obj as BoundingElementBridge;
                App.CurrentDoc.BoundingElementsViewModel.LinkBridgeCollection.Remove(bridge);
            }
        }
        [System.Reflection.Obfuscation(Exclude = false)]
        public void DuplicateBridge(object obj)
        {
            // Access BoundingElementsViewModel from App
            var viewModel = App.CurrentDoc.BoundingElementsViewModel;
            var bridge = obj as BoundingElementBridge;
            // The clone goes directly after its source: for a source at index 2, ++index makes 3,
            // the clone is inserted at 3 and IndexChanged receives 3. A source not in the
            // collection gives -1, so the clone lands at index 0.
            var index = viewModel.LinkBridgeCollection.IndexOf(bridge);
            viewModel.LinkBridgeCollection.Insert(++index, CopyLink(bridge));
            
            viewModel.IndexChanged?.Invoke(index);
        }
        [System.Reflection.Obfuscation(Exclude = false)]
        private BoundingElementBridge CopyLink(BoundingElementBridge source)
        {
            // IsRefreshing stays true while the clone's selections are assigned and is reset just
            // before the clone is returned.
            App.IsRefreshing = true;
            
            // The copied categories pass through the constructor, which filters them again by
            // LabelSettings.BoundingCategoryIds.
            var linksCopy = new ObservableCollection<LinkItem>(AppServices.ListCopier.DeepCopy(source.Links.ToList()));
            var catCopy = new ObservableCollection<CatItem>(AppServices.ListCopier.DeepCopy(source.CatCollection.ToList()));
            var clone = new BoundingElementBridge(catCopy, linksCopy)
            {
                UseFilters = source.UseFilters,
                IncludePreviousPhases = source.IncludePreviousPhases,
                Phases = new ObservableCollection<PhaseItem>(AppServices.ListCopier.DeepCopy(source.Phases.ToList())),
                Filters = new ObservableCollection<FilterItem>(AppServices.ListCopier.DeepCopy(source.Filters.ToList())),
                SelectionChangedAction = () => App.CurrentDoc.ExpandingContainerViewModel.RefreshExpandingContainers()
            };
        
            String catName = source.SelectedCat?.Name;
            // Selections are found again by Name in the copied collections; FirstOrDefault takes
            // the first item with that name and yields null when none matches.
            clone.SelectedCat = clone.CatCollection.FirstOrDefault(x => 
                x.Name == catName);
        
            String filterName = source.SelectedFilter?.Name;
            clone.SelectedFilter = clone.Filters.FirstOrDefault(x => 
                x.Name == filterName);
        
            String linkName = source.SelectedLink?.Name;
            String phaseName = source.SelectedPhase?.Name;
            // Each link with the matching name is assigned in turn, so the last one wins; the
            // phase is looked up only in that link's own Phases, not in clone.Phases, and there
            // too the last matching name wins.
            foreach (var item in clone.Links)
            {
                if (item.Name == linkName)
                {
                    clone.SelectedLink = item;
                    foreach (var item2 in item.Phases)
                    {
                        if (item2.Name == phaseName)
                        {
                            clone.SelectedPhase = item2;
                        }
                    }
                }
            }

            App.IsRefreshing = false;
            return clone;
        }
    }
}
