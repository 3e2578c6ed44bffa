/*
 * Holds one link-based selection shown in the UI: the chosen linked document, its phases and its
 * parameter filters, each raising change notifications for binding. Choosing a link through
 * SelectedLink copies that link's phases. Unless App.IsRefreshing is set, it then rebuilds phases
 * and filters from the matching document and calls SelectionChangedAction. RebuildPhases and
 * RebuildFilters both look the document up by the link name, and empty their list and selection
 * when no link or document is found. The XmlInclude attributes declare the derived bridge types to
 * XmlSerializer, so members typed as BaseLinkBridge can hold and restore them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using DataFactory;

namespace RvRoomLink.DataModels
{
    /// <summary>
    /// DataItem for bridge between data and view
    /// </summary>
    [System.Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    [XmlInclude(typeof(LinkBridgeItem))]
    [XmlInclude(typeof(ElementLinkBridge))]
    [XmlInclude(typeof(BoundingElementBridge))]
    public class BaseLinkBridge : RvRoomLink.ViewModels.ObservableBase
    {
        private LinkItem _selectedLink;
        private PhaseItem _selectedPhase;
        private ObservableCollection<LinkItem> _links;
        private ObservableCollection<PhaseItem> _phases;
        private bool _includePreviousPhases;
        private bool _useFilters;
        private ObservableCollection<FilterItem> _filters;
        private FilterItem _selectedFilter;


        public LinkItem SelectedLink
        {
            get { return _selectedLink; }
            set
            {
                // Equal values return early without notification, so assigning the same link again
                // does not reset phases or filters.
                if (_selectedLink != value)
                {
                    _selectedLink = value;

                    // A null link is stored and announced, but Phases and Filters keep their
                    // previous content.
                    if (_selectedLink != null)
                    {
                        Phases.Clear();
                        foreach (PhaseItem pI in _selectedLink.Phases)
                            Phases.Add(pI);

                        // While App.IsRefreshing is set, only the phases copied from the link item
                        // are kept. Otherwise RebuildPhases replaces the Phases collection with
                        // one read from the document, so the copy above lasts only during a
                        // refresh.
                        if (!App.IsRefreshing)
                        {
                            RebuildPhases();
                            RebuildFilters();
                            SelectionChangedAction?.Invoke();
                        }
                    }

                    OnPropertyChanged(nameof(SelectedLink));
                }
            }
        }
        public PhaseItem SelectedPhase
        {
            get { return _selectedPhase; }
            set
            {
                _selectedPhase = value; 
                OnPropertyChanged(nameof(SelectedPhase));
            }
        }
        public ObservableCollection<LinkItem> Links
        {
            get { return _links; }
            set
            {
                _links = value; 
                OnPropertyChanged(nameof(Links));
            }
        }
        public ObservableCollection<PhaseItem> Phases
        {
            get { return _phases; }
            set
            {
                _phases = value; 
                OnPropertyChanged(nameof(Phases));
            }
        }
        public bool IncludePreviousPhases
        {
            get { return _includePreviousPhases; }
            set
            {
                _includePreviousPhases = value; 
                OnPropertyChanged(nameof(IncludePreviousPhases));
            }
        }

        public bool UseFilters
        {
            get { return _useFilters; }
            set
            {
                _useFilters = value; 
                OnPropertyChanged(nameof(UseFilters));
            }
        }
        public ObservableCollection<FilterItem> Filters
        {
            get { return _filters; }
            set
            {
                _filters = value; 
                OnPropertyChanged(nameof(Filters));
            }
        }

        public FilterItem SelectedFilter
        {
            get { return _selectedFilter; }
            set
            {
                _selectedFilter = value; 
                OnPropertyChanged(nameof(SelectedFilter));
            }
        }

        /// <summary>
        /// XmlIgnore keeps the delegate out of the saved XML, so after loading it is null until set
        /// again, which the ?.Invoke call in SelectedLink tolerates.
        /// </summary>
        [XmlIgnore]
        public System.Action SelectionChangedAction { get; set; }

        
        public BaseLinkBridge()
        {
            Links = new ObservableCollection<LinkItem>();
            Phases = new ObservableCollection<PhaseItem>();
            UseFilters = false;
            Filters = new ObservableCollection<FilterItem>();

            // Filters must already exist here, since both branches of RebuildFilters clear it.
            RebuildFilters();
        }


        [System.Reflection.Obfuscation(Exclude = false)]
        public void RebuildFilters()
        {
            string linkName = SelectedLink?.Name;
            Document doc = RoomLinkExtensions.FindDocumentByTitle(linkName);

            if (linkName == null || doc == null) 
            {
                Filters.Clear(); 
                SelectedFilter = null;
                return; 
            }

            // Collects every ParameterFilterElement of the linked document as a FilterItem holding
            // its name and integer id, sorted by name.
            List<FilterItem> items = new FilteredElementCollector(doc)
                .OfClass(typeof(ParameterFilterElement))
                .Select(x => new FilterItem() { Name = x.Name, Id = RevitHelpers.ElementIdConverter.ToInt(x.Id) })
                .OrderBy(x => x.Name).ToList();

            // The current selection's name is saved before Filters is cleared, because the
            // selection is matched again by name against the new items.
            string currentFilterName = SelectedFilter?.Name;

            Filters.Clear();
            items.ForEach(x => Filters.Add(x));

            // Worked example: filters B and A give [placeholder, A, B]. A previous selection of B
            // picks the new B, while a name no longer present, or no previous selection, picks the
            // placeholder. With no filters the list holds only the placeholder, which then gets
            // the no-filters text instead of the none text.
            FilterItem placeholder = new FilterItem() { IsPlaceholder = true };

            if (!items.Any()) placeholder.Name = UiText.NoFiltersPlaceholder();
            else placeholder.Name = UiText.NonePlaceholder();

            Filters.Insert(0, placeholder);

            if (currentFilterName != null) SelectedFilter = Filters.FirstOrDefault(x => x.Name == currentFilterName) ?? placeholder;
            else SelectedFilter = placeholder;
        }


        [System.Reflection.Obfuscation(Exclude = false)]
        public void RebuildPhases(string phaseName = null)
        {
            string linkName = SelectedLink?.Name;
            Document doc = RoomLinkExtensions.FindDocumentByTitle(linkName);

            if (linkName == null || doc == null) 
            {
                Phases.Clear();
                SelectedPhase = null;
                return; 
            }

            // An explicit phaseName wins; otherwise the current selection's name is kept for
            // matching after Phases is replaced.
            phaseName ??= SelectedPhase?.Name;

            // Phases gets a new collection instance rather than being refilled, so bindings learn
            // of it through the Phases change notification.
            Phases = RoomLinkExtensions.GetPhaseItems(doc);
            // Cleared first so that an empty name, or a name no longer among the document's
            // phases, leaves no phase selected.
            SelectedPhase = null;

            //if previously selected phase exists in list of phases for current doc -> set as selected
            if (!string.IsNullOrEmpty(phaseName))
            {
                foreach (PhaseItem phase in Phases)
                {
                    if (phase.Name == phaseName)
                    {
                        SelectedPhase = phase;
                        break;
                    }
                }
            }
        }
    }
}
