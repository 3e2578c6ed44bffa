/*
 * Holds a list of link bridges and the selected one, and notifies bound views when either is
 * replaced. RefreshLinkBridges is the shared step that derived view models call after adding a
 * bridge. It rebuilds every bridge's links from the active document and restores each chosen link
 * and phase by matching names. The collection must be set, through the parameterised constructor
 * or the property, before a refresh runs.
 */
using RvRoomLink.DataModels;
using DataFactory;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace RvRoomLink.ViewModels
{
    [Obfuscation(Exclude = true)]
    public class BaseLinkViewModel : ObservableBase
    {
        private ObservableCollection<BaseLinkBridge> _linkBridgeCollection;
        private BaseLinkBridge _selectedLinkBridge;

        public ObservableCollection<BaseLinkBridge> LinkBridgeCollection
        {
            get { return _linkBridgeCollection; }
            set
            {
                // Only a different collection instance raises a change notification; assigning the
                // same instance again is silent.
                if (value != _linkBridgeCollection)
                {
                    _linkBridgeCollection = value;
                    OnPropertyChanged(nameof(LinkBridgeCollection));
                }
            }
        }
        public BaseLinkBridge SelectedLinkBridge
        {
            get { return _selectedLinkBridge; }
            set
            {
                _selectedLinkBridge = value;
                OnPropertyChanged(nameof(SelectedLinkBridge));
            }
        }

        /// <summary>
        /// XmlIgnore keeps XmlSerializer from writing this delegate when the view model is
        /// serialised.
        /// </summary>
        [XmlIgnore]
        [Obfuscation(Exclude = false)]
        public Action<int> IndexChanged { get; set; }

        #region Constructors
        public BaseLinkViewModel()
        {
        }

        public BaseLinkViewModel(ObservableCollection<BaseLinkBridge> _data)
        {
            // Writes the field directly, so no change notification is raised during construction.
            _linkBridgeCollection = _data;
        }
        #endregion
        [Obfuscation(Exclude = false)]
        public void RefreshLinkBridges()
        {
            // Create a new ObservableCollection from the document's links
            var newLinks = new ObservableCollection<LinkItem>(RoomLinkExtensions.GetLinkItems(App.Context.ActiveDocument));

            // An empty list gets one starter bridge that takes the freshly read links as they are,
            // since there is no earlier selection to restore.
            if (LinkBridgeCollection.Count == 0)
            {
                // If collection is empty, create and add a new LinkBridgeItem
                var linkBridgeItem = new LinkBridgeItem
                {
                    Links = newLinks
                };
                LinkBridgeCollection.Add(linkBridgeItem);
            }

            else
            {
                // Iterate over each BaseLinkBridge in LinkBridgeCollection
                foreach (var linkBridge in LinkBridgeCollection)
                {
                    // Save the current selections by name
                    string selectedLinkName = linkBridge.SelectedLink?.Name;
                    // Names are kept rather than objects because the deep copies made below are
                    // new instances, and they would never equal the old selections.
                    string selectedPhaseName = linkBridge.SelectedPhase?.Name;

                    // Update the Links collection
                    linkBridge.Links = new ObservableCollection<LinkItem>(
                        AppServices.ListCopier.DeepCopy(newLinks.ToList()));

                    // Restore the selections
                    linkBridge.SelectedLink = linkBridge.Links.FirstOrDefault(x => x.Name == selectedLinkName);
                    // Each bridge got its own deep copy, so editing one bridge's links leaves the
                    // others alone. If no copied link carries the saved name, the selection falls
                    // to null. Phases are rebuilt after the link is restored and get the saved
                    // phase name so that phase can be chosen again, and filters are rebuilt last.
                    linkBridge.RebuildPhases(selectedPhaseName);
                    linkBridge.RebuildFilters();
                }
            }
        }
    }
}
