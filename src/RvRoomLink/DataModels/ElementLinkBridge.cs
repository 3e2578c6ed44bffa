/*
 * Represents one row of LinkedElementsViewModel.LinkBridgeCollection, adding a category choice to
 * the inherited link, phase and filter selections. Choosing a non-null category runs
 * SelectionChangedAction unless App.IsRefreshing is set, and deleting a row refreshes the
 * containers of ContainerParamViewModel. The duplicate command inserts a copy right after the
 * source row whose own SelectionChangedAction also refreshes those containers, and restores the
 * source's selections in the copy by matching names while IsRefreshing is held true.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using RvRoomLink.ViewModels;


namespace RvRoomLink.DataModels
{
    [Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ElementLinkBridge : BaseLinkBridge
    {
        private ObservableCollection<CatItem> _catCollection;
        private CatItem _selectedCat;

        /// <summary>
        /// PropertyChanged is raised only when a different collection instance is assigned.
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
            // The action runs before PropertyChanged and only for a non-null category while
            // App.IsRefreshing is false; during CopyLink the flag is true, so restoring the
            // clone's category triggers no container refresh.
            set
            {
                if (_selectedCat != value)
                {
                    _selectedCat = value;
                    if (_selectedCat != null && !App.IsRefreshing)
                        this.SelectionChangedAction.Invoke();
                    OnPropertyChanged(nameof(SelectedCat));
                }
            }
        }
        
        /// <summary>
        /// XmlIgnore keeps both commands out of XML serialization; they exist only on rows made by
        /// the two-argument constructor or assigned later.
        /// </summary>
        [XmlIgnore]
        public ICommand DuplicateCommand { get; set; }
        
        [XmlIgnore]
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Public parameterless constructor for XmlSerializer; it sets no collections and no
        /// commands.
        /// </summary>
        public ElementLinkBridge()
        {
        }

        public ElementLinkBridge(ObservableCollection<CatItem> catData, ObservableCollection<LinkItem> rvLinks)
        {
            Links = rvLinks; // Explicitly set Links first
            // catData is used as is, so the caller's collection instance becomes this row's
            // CatCollection.
            CatCollection = catData;
            
            DeleteCommand = new AppServices.RelayCommand(DeleteBridge, o => true);
            DuplicateCommand = new AppServices.RelayCommand(DuplicateBridge, o => true);
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public void DeleteBridge(object obj)
        {
            // With a single row left the delete is refused for any row, so the collection never
            // becomes empty through this command.
            if (App.CurrentDoc.LinkedElementsViewModel.LinkBridgeCollection.Count == 1)
            {
                const string message = "You need to have at least one linked element to be included";
                MessageBox.Show(message, null, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                var bridge = obj as ElementLinkBridge;
                App.CurrentDoc.LinkedElementsViewModel.LinkBridgeCollection.Remove(bridge);
                // The container refresh runs only after an actual removal request, not when the
                // last row is refused.
                App.CurrentDoc.ContainerParamViewModel.RefreshContainers();
            }
        }
        [System.Reflection.Obfuscation(Exclude = false)]
        public void DuplicateBridge(object obj)
        {
            // Access ElementLinkViewModel from App
            var viewModel = App.CurrentDoc.LinkedElementsViewModel;
            var bridge = obj as ElementLinkBridge;
            var index = viewModel.LinkBridgeCollection.IndexOf(bridge);
            // The clone is placed after its source: a source at index 0 becomes index 1 after
            // ++index, the clone goes to 1 and IndexChanged receives 1; a missing source gives -1
            // and the clone goes to 0.
            viewModel.LinkBridgeCollection.Insert(++index, CopyLink(bridge));
            
            viewModel.IndexChanged?.Invoke(index);
        }
        [System.Reflection.Obfuscation(Exclude = false)]
        private ElementLinkBridge CopyLink(ElementLinkBridge source)
        {
            // Raised so that the SelectedCat setter below skips SelectionChangedAction; it is
            // cleared again right before the clone is returned.
            App.IsRefreshing = true;
            
            var linksCopy = new ObservableCollection<LinkItem>(AppServices.ListCopier.DeepCopy(source.Links.ToList()));
            var catCopy = new ObservableCollection<CatItem>(AppServices.ListCopier.DeepCopy(source.CatCollection.ToList()));
            var clone = new ElementLinkBridge(catCopy, linksCopy)
            {
                UseFilters = source.UseFilters,
                IncludePreviousPhases = source.IncludePreviousPhases,
                Phases = new ObservableCollection<PhaseItem>(AppServices.ListCopier.DeepCopy(source.Phases.ToList())),
                Filters = new ObservableCollection<FilterItem>(AppServices.ListCopier.DeepCopy(source.Filters.ToList())),
                SelectionChangedAction = () => App.CurrentDoc.ContainerParamViewModel.RefreshContainers()
            };
        
            String catName = source.SelectedCat?.Name;
            // Items are matched by Name in the copied collection; the first match is taken and the
            // selection is null when none matches.
            clone.SelectedCat = clone.CatCollection.FirstOrDefault(x => 
                x.Name == catName);
        
            String filterName = source.SelectedFilter?.Name;
            clone.SelectedFilter = clone.Filters.FirstOrDefault(x => 
                x.Name == filterName);
        
            String linkName = source.SelectedLink?.Name;
            String phaseName = source.SelectedPhase?.Name;
            // Each link with the matching name becomes SelectedLink in turn, so the last one wins;
            // the phase is searched only inside that link's Phases, with the last matching name
            // winning.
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
