/*
 * Represents one row of LinkModel.LinkBridgeCollection that pairs the inherited link, phase and
 * filter selections with a chosen ContainerType, stored as an index into the enum's values.
 * Changing that index runs SelectionChangedAction unless App.IsRefreshing is set, and deleting a
 * row refreshes ParamModel's parameters. Duplication builds a new row through the parameterless
 * constructor, copies the lists and the container index, and re-selects filter, link and phase by
 * name while IsRefreshing is held true.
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
    public class LinkBridgeItem : BaseLinkBridge
    {
        private ObservableCollection<ContainerType> _containerTypes;
        private int _selectedContainerTypeIndex;
        /// <summary>
        /// XmlIgnore keeps the list out of XML; the constructor rebuilds it, while
        /// SelectedContainerTypeIndex is stored as a plain int, so reordering ContainerType values
        /// changes what stored indices mean.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<ContainerType> ContainerTypes
        {
            get => _containerTypes;
            set
            {
                if (value != _containerTypes)
                {
                    _containerTypes = value;
                    OnPropertyChanged(nameof(ContainerTypes));
                }
            }
        }

        public int SelectedContainerTypeIndex
        {
            get => _selectedContainerTypeIndex;
            // Outside a refresh, each change runs SelectionChangedAction before PropertyChanged;
            // assigning the current value does neither.
            set
            {
                if (_selectedContainerTypeIndex != value)
                {
                    _selectedContainerTypeIndex = value;
                    if (!App.IsRefreshing)
                        this.SelectionChangedAction.Invoke();
                    OnPropertyChanged(nameof(SelectedContainerTypeIndex));
                }
            }
        }
        
        [XmlIgnore]
        public ICommand DuplicateCommand { get; set; }
        
        [XmlIgnore]
        public ICommand DeleteCommand { get; set; }
        

        public LinkBridgeItem()
        {
            // Values come from Enum.GetValues in ascending order of their underlying values, which
            // fixes the index of each choice.
            ContainerTypes = new ObservableCollection<ContainerType>(Enum.GetValues(typeof(ContainerType)).Cast<ContainerType>());
            // Defaults to Room's position; if that position is 0, the field already holds 0, so
            // the setter sees no change and runs nothing.
            SelectedContainerTypeIndex = ContainerTypes.IndexOf(ContainerType.Room);
            
            DeleteCommand = new AppServices.RelayCommand(DeleteBridge, o => true);
            DuplicateCommand = new AppServices.RelayCommand(DuplicateBridge, o => true);
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public void DeleteBridge(object obj)
        {
            // The count covers the whole collection, so the last remaining row can never be
            // deleted by this command.
            if (App.CurrentDoc.LinkModel.LinkBridgeCollection.Count == 1)
            {
                const string message = "You need to have at least one linked element to be included";
                MessageBox.Show(message, null, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                var bridge = obj as LinkBridgeItem;
                App.CurrentDoc.LinkModel.LinkBridgeCollection.Remove(bridge);
                // Parameters are refreshed only after a removal request, not when the delete is
                // refused.
                App.CurrentDoc.ParamModel.RefreshParams();
            }
        }
        [System.Reflection.Obfuscation(Exclude = false)]
        public void DuplicateBridge(object obj)
        {
            // Access LinkViewModel from App
            var viewModel = App.CurrentDoc.LinkModel;
            var bridge = obj as LinkBridgeItem;
            var index = viewModel.LinkBridgeCollection.IndexOf(bridge);
            // The clone goes right after the source: for a source at index 4, ++index gives 5, the
            // clone is inserted at 5 and IndexChanged receives 5.
            viewModel.LinkBridgeCollection.Insert(++index, CopyLink(bridge));
            
            viewModel.IndexChanged?.Invoke(index);
        }
        [System.Reflection.Obfuscation(Exclude = false)]
        private LinkBridgeItem CopyLink(LinkBridgeItem source)
        {
            // Keeps the SelectedContainerTypeIndex setter below from running
            // SelectionChangedAction while the clone is filled in; cleared before returning.
            App.IsRefreshing = true;
            
            // The parameterless constructor rebuilds ContainerTypes and the default index, and the
            // initializer replaces the default commands' companions: lists and the
            // parameter-refresh action.
            var clone = new LinkBridgeItem
            {
                UseFilters = source.UseFilters,
                IncludePreviousPhases = source.IncludePreviousPhases,
                Links = new ObservableCollection<LinkItem>(AppServices.ListCopier.DeepCopy(source.Links.ToList())),
                Phases = new ObservableCollection<PhaseItem>(AppServices.ListCopier.DeepCopy(source.Phases.ToList())),
                Filters = new ObservableCollection<FilterItem>(AppServices.ListCopier.DeepCopy(source.Filters.ToList())),
                SelectionChangedAction = () => App.CurrentDoc.ParamModel.RefreshParams()
            };

            // The index is copied as a number, which matches the same ContainerType because both
            // rows build ContainerTypes the same way.
            clone.SelectedContainerTypeIndex = source.SelectedContainerTypeIndex;
        
            // Copy the selected items by finding matching items in the new collections
            String filterName = source.SelectedFilter?.Name;
            clone.SelectedFilter = clone.Filters.FirstOrDefault(x => 
                x.Name == filterName);
        
            String linkName = source.SelectedLink?.Name;
            String phaseName = source.SelectedPhase?.Name;
            // Each link with the matching name becomes SelectedLink in turn, so the last one wins;
            // the phase is looked up only in that link's own Phases and the last matching name
            // wins.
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
