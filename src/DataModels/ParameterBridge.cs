/*
 * Keeps bindable lists of source parameters, target parameters, target phases and view filters,
 * each with a selected item, plus option flags, for rows shown in a WPF view. The Refresh and Load
 * methods rebuild a list and try to keep the earlier selection by matching on Name, falling back
 * to a placeholder or null. The two derived row types add a container-type choice (the expanding
 * one also an expansion direction) and commands that delete or duplicate a row in a collection
 * held by the current document's view model. Duplication builds the new row while App.IsRefreshing
 * is raised, then reselects items in the new lists by name. App.Context.ActiveDocument must be
 * usable before any row is built, because the constructor reads view filters from it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using AppServices;
using DataFactory;
using RevitHelpers;
using RvRoomLink.ViewModels;
using RvUtils;

namespace RvRoomLink.DataModels
{
    /// <summary>
    /// The XmlInclude attributes let an XmlSerializer created for this base type write and read the
    /// three derived row types.
    /// </summary>
    [Obfuscation(Exclude = true)]
    [XmlInclude(typeof(ParameterBridgeItem))]
    [XmlInclude(typeof(ContainerParameterBridge))]
    [XmlInclude(typeof(ExpandingContainerBridge))]
    public class BaseParameterBridge : ObservableBase
    {
        /// <summary>
        /// Every setter in this class raises the change notification on each assignment, even when
        /// the value is unchanged.
        /// </summary>
        private ObservableCollection<PhaseItem> _targetPhases;
        public ObservableCollection<PhaseItem> TargetPhases
        {
            get { return _targetPhases; }
            set
            {
                _targetPhases = value;
                OnPropertyChanged(nameof(TargetPhases));
            }
        }
        private PhaseItem _selectedTargetPhase;
        public PhaseItem SelectedTargetPhase
        {
            get { return _selectedTargetPhase; }
            set
            {
                _selectedTargetPhase = value;
                OnPropertyChanged(nameof(SelectedTargetPhase));
            }
        }
        private ObservableCollection<SourceParamItem> _sourceParams;
        public ObservableCollection<SourceParamItem> SourceParams
        {
            get { return _sourceParams; }
            set
            {
                _sourceParams = value;
                OnPropertyChanged(nameof(SourceParams));
            }
        }
        private SourceParamItem _selectedSourceParam;
        public SourceParamItem SelectedSourceParam
        {
            get { return _selectedSourceParam; }
            set
            {
                _selectedSourceParam = value;
                OnPropertyChanged(nameof(SelectedSourceParam));
            }
        }
        private ObservableCollection<TargetParamItem> _targetParams;
        public ObservableCollection<TargetParamItem> TargetParams
        {
            get { return _targetParams; }
            set
            {
                _targetParams = value;
                OnPropertyChanged(nameof(TargetParams));
            }
        }
        private TargetParamItem _selectedTargetParam;
        public TargetParamItem SelectedTargetParam
        {
            get { return _selectedTargetParam; }
            set
            {
                _selectedTargetParam = value;
                OnPropertyChanged(nameof(SelectedTargetParam));
            }
        }
        private bool _includePreviousPhases;
        public bool IncludePreviousPhases
        {
            get { return _includePreviousPhases; }
            set
            {
                _includePreviousPhases = value;
                OnPropertyChanged(nameof(IncludePreviousPhases));
            }
        }
        private bool _overwriteVals;
        public bool OverwriteVals
        {
            get { return _overwriteVals; }
            set
            {
                _overwriteVals = value;
                OnPropertyChanged(nameof(OverwriteVals));
            }
        }
        private bool _combineVals;
        public bool CombineVals
        {
            get { return _combineVals; }
            set
            {
                _combineVals = value;
                OnPropertyChanged(nameof(CombineVals));
            }
        }

        private bool _useFilters;
        public bool UseFilters
        {
            get { return _useFilters; }
            set
            {
                _useFilters = value;
                OnPropertyChanged(nameof(UseFilters));
            }
        }

        private ObservableCollection<FilterItem> _filters;
        public ObservableCollection<FilterItem> Filters
        {
            get { return _filters; }
            set
            {
                _filters = value;
                OnPropertyChanged(nameof(Filters));
            }
        }

        private FilterItem _selectedFilter;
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
        /// Filters must exist before LoadFilters runs, because LoadFilters clears and refills that
        /// collection. A new row starts with filtering off and both value flags on.
        /// </summary>
        public BaseParameterBridge()
        {
            SourceParams = new ObservableCollection<SourceParamItem>();
            TargetParams = new ObservableCollection<TargetParamItem>();
            TargetPhases = new ObservableCollection<PhaseItem>();
            UseFilters = false;
            Filters = new ObservableCollection<FilterItem>();
            LoadFilters();
            CombineVals = true;
            OverwriteVals = true;
        }

        [Obfuscation(Exclude = false)]
        public void RefreshSourceParams(List<SourceParamItem> list)
        {
            // The name is captured before the list is rebuilt, because selection is restored by
            // name and not by object.
            string selectedParamName = SelectedSourceParam?.Name;

            SourceParams.Clear();

            var distinctList = ListCopier.DeepCopy(list);
            // With no incoming items, the existing collection is kept and holds one placeholder
            // that is also selected.
            if (distinctList.Count == 0)
            {
                var i = new SourceParamItem()
                {
                    IsPlaceholder = true,
                    Name = UiText.NoSourceParamsPlaceholder(),
                };

                SourceParams.Add(i);
                SelectedSourceParam = i;
            }
            else
            {
                // Items are reduced to one per name, keeping the first occurrence, then sorted by
                // name; for names B, A, B the result is A, B.
                SourceParams = new ObservableCollection<SourceParamItem>(distinctList.GroupBy(x => x.Name).Select(x => x.First()).OrderBy(i => i.Name));

                var source = new SourceParamItem()
                {
                    Name = UiText.NonePlaceholder(),
                    IsPlaceholder = true,
                };
                // The "none" placeholder sits at index 0, ahead of the sorted names, so the list
                // reads None, A, B.
                SourceParams.Insert(0, source);

                // With no earlier selection, or when no item now has the earlier name, the "none"
                // placeholder is selected. The search also covers the placeholder, so a row that
                // had "none" selected gets the new placeholder.
                if (selectedParamName == null)
                    SelectedSourceParam = source;
                else
                {
                    var match = SourceParams.Where(x => x.Name == selectedParamName).FirstOrDefault();
                    if (match != null)
                    {
                        SelectedSourceParam = match;
                    }
                    else
                        SelectedSourceParam = source;
                }

            }

        }

        [Obfuscation(Exclude = false)]
        public void RefreshTargetParams(List<TargetParamItem> list)
        {
            // A null list leaves both the list and the selection untouched.
            if (list == null)
                return;

            string currentParamName = SelectedTargetParam?.Name;

            TargetParams.Clear();

            // An empty list becomes a new collection holding a single item whose name tells the
            // user there are no target parameters, and that item is selected.
            if (list.Count == 0)
            {
                var i = new TargetParamItem()
                {
                    Name = UiText.NoTargetParamsPlaceholder(),
                };

                TargetParams = new ObservableCollection<TargetParamItem> { (i) };
                SelectedTargetParam = i;
            }
            else
            {
                // select the previously selected item
                if (currentParamName != null)
                {
                    // The lookup runs on the incoming list before grouping. Both this
                    // FirstOrDefault and the later GroupBy-then-First take the first item with a
                    // given name in list order, so the selected object is the one that ends up in
                    // TargetParams. If the name is gone, the selection is cleared to null; with no
                    // earlier name, the selection is left as it was.
                    var specificParam = list.Where(x => x.Name == currentParamName).FirstOrDefault();
                    if (specificParam != null)
                    {
                        SelectedTargetParam = specificParam;
                    }
                    else
                        SelectedTargetParam = null;
                }

                // Same reduction as for source parameters (one item per name, sorted), but no
                // placeholder is inserted here.
                TargetParams = new ObservableCollection<TargetParamItem>(list.GroupBy(x => x.Name).Select(x => x.First()).OrderBy(i => i.Name));
            }
        }

        [Obfuscation(Exclude = false)]
        public void LoadFilters()
        {
            // Reads every ParameterFilterElement in the active document, keeping its name and its
            // id converted to an int, sorted by name.
            var filterElements = new List<FilterItem>(new FilteredElementCollector(App.Context.ActiveDocument)
                .OfClass(typeof(ParameterFilterElement))
                .Select(x => new FilterItem()
                {
                    Name = x.Name,
                    Id = ElementIdConverter.ToInt(x.Id)
                })
                .OrderBy(x => x.Name));

            // Read after the query but before Filters is cleared; in the constructor this is null,
            // so a new row ends up on the placeholder.
            string currentFilterName = SelectedFilter?.Name;

            Filters.Clear();
            filterElements.ForEach(x => Filters.Add(x));

            // The placeholder goes at index 0, and its text depends on whether the document has
            // any filters at all.
            var placeholder = new FilterItem() { IsPlaceholder = true };

            if (!filterElements.Any())
                placeholder.Name = UiText.NoFiltersPlaceholder();
            else
                placeholder.Name = UiText.NonePlaceholder();

            Filters.Insert(0, placeholder);

            // The earlier filter is found again by name. If it is gone or there was none, the
            // placeholder is selected, so SelectedFilter is never null after this method.
            if (currentFilterName != null)
                SelectedFilter = Filters.FirstOrDefault(x => x.Name == currentFilterName) ?? placeholder;
            else
                SelectedFilter = placeholder;

        }

        [Obfuscation(Exclude = false)]
        public void LoadTargetPhases()
        {
            Document doc = App.Context.ActiveDocument;

            string currentPhaseName = SelectedTargetPhase?.Name;

            // The whole collection is replaced by the phases read from the active document.
            TargetPhases = doc.GetPhaseItems();
            // Selection is restored only when the earlier phase had a non-empty name that still
            // exists. Otherwise SelectedTargetPhase keeps its old object, which is not an item of
            // the new collection.
            if (!string.IsNullOrEmpty(currentPhaseName))
            {
                foreach (var item in TargetPhases)
                {
                    if (item.Name == currentPhaseName)
                    {
                        SelectedTargetPhase = item;
                        break;
                    }
                }
            }
        }
    }

    [Obfuscation(Exclude = true)]
    public class ContainerParameterBridge : BaseParameterBridge
    {
        /// <summary>
        /// Excluded from XML because the constructor rebuilds it from every value of the
        /// ContainerType enum; only the selected index is stored.
        /// </summary>
        private ObservableCollection<ContainerType> _containerTypes;
        [XmlIgnore]
        public ObservableCollection<ContainerType> ContainerTypes
        {
            get { return _containerTypes; }
            set
            {
                if (value != _containerTypes)
                {
                    _containerTypes = value;
                    OnPropertyChanged(nameof(ContainerTypes));
                }
            }
        }

        /// <summary>
        /// Index into ContainerTypes, and so into the enum's value order. Because this property is
        /// serialized, setting it while a row is read back from XML also runs the refresh below
        /// unless App.IsRefreshing is set.
        /// </summary>
        private int _selectedContainerTypeIndex;
        public int SelectedContainerTypeIndex
        {
            get { return _selectedContainerTypeIndex; }
            set
            {
                if (_selectedContainerTypeIndex != value)
                {
                    _selectedContainerTypeIndex = value;
                    // Changing the container type asks the container view model to refresh, except
                    // while App.IsRefreshing is raised during a bulk update such as duplication.
                    if (!App.IsRefreshing)
                        App.CurrentDoc.ContainerParamViewModel.RefreshContainers();
                    OnPropertyChanged(nameof(SelectedContainerTypeIndex));
                }
            }
        }

        [XmlIgnore]
        public ICommand DuplicateCommand  { get; set; }

        [XmlIgnore]
        public ICommand DeleteCommand { get; set; }

        // standard constructor
        public ContainerParameterBridge() : base()
        {
            // The index of Space is assigned through the setter. If it differs from the field's
            // initial 0, the setter runs and may trigger a container refresh during construction.
            ContainerTypes = new ObservableCollection<ContainerType>(Enum.GetValues(typeof(ContainerType)).Cast<ContainerType>());
            SelectedContainerTypeIndex = ContainerTypes.IndexOf(ContainerType.Space);
            // Both commands can always run; the row to act on arrives as the command parameter.
            DuplicateCommand = new RelayCommand(ExecuteDuplicate, (o) => { return true; });
            DeleteCommand = new RelayCommand(ExecuteDelete, (o) => { return true; });
        }

        [Obfuscation(Exclude = false)]
        public void ExecuteDelete(object param)
        {
            // Refuses to delete when the collection holds exactly one row and shows a warning, so
            // the view model never ends up with no rows.
            if (App.CurrentDoc.ContainerParamViewModel.ParamBridgeCollection.Count == 1)
            {
                MessageBox.Show(UiText.LastRowMessage(), UiText.DeleteRowCaption(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var item = param as ContainerParameterBridge;
            App.CurrentDoc.ContainerParamViewModel.ParamBridgeCollection.Remove(item);
        }

        // duplicate item
        [Obfuscation(Exclude = false)]
        public void ExecuteDuplicate(object param)
        {
            ContainerParamViewModel vm = App.CurrentDoc.ContainerParamViewModel;
            ContainerParameterBridge item = param as ContainerParameterBridge;
            // The copy goes right after the original: a row at index 2 gives index 3. If the row
            // is not found, IndexOf returns -1 and the copy goes to index 0.
            int index = vm.ParamBridgeCollection.IndexOf(item) + 1;
            
            vm.ParamBridgeCollection.Insert(index, item.GetDuplicatedParamItem());
            // The new row's index is passed to any handler attached to IndexChanged.
            vm.IndexChanged?.Invoke(index);
        }

        [Obfuscation(Exclude = false)]
        private ContainerParameterBridge GetDuplicatedParamItem()
        {
            // Raised so that setting SelectedContainerTypeIndex in the initializer below skips
            // RefreshContainers; it is lowered again before the copy is returned.
            App.IsRefreshing = true;

            // The constructor runs first, reading filters from the document and creating default
            // lists; the initializer then replaces those lists with collections built from
            // ListCopier.DeepCopy of this row's lists.
            var newItem = new ContainerParameterBridge()
            {
                SourceParams = new ObservableCollection<SourceParamItem>(ListCopier.DeepCopy(SourceParams.ToList())),
                TargetParams = new ObservableCollection<TargetParamItem>(ListCopier.DeepCopy(TargetParams.ToList())),
                TargetPhases = new ObservableCollection<PhaseItem>(ListCopier.DeepCopy(TargetPhases.ToList())),
                SelectedContainerTypeIndex = SelectedContainerTypeIndex,
                IncludePreviousPhases = IncludePreviousPhases,
                OverwriteVals = OverwriteVals,
                CombineVals = CombineVals,
                UseFilters = UseFilters,
                Filters = new ObservableCollection<FilterItem>(ListCopier.DeepCopy(Filters.ToList())),
            };

            // Selections are matched by name in the new row's lists, since items there are
            // separate objects. A missing name gives null, and a null name matches only an item
            // whose name is also null.
            string phaseName = SelectedTargetPhase?.Name;
            newItem.SelectedTargetPhase = newItem.TargetPhases.FirstOrDefault(x => x.Name == phaseName);

            string sourceParamName = SelectedSourceParam?.Name;
            newItem.SelectedSourceParam = newItem.SourceParams.FirstOrDefault(x => x.Name == sourceParamName);

            string targetParamName = SelectedTargetParam?.Name;
            newItem.SelectedTargetParam = newItem.TargetParams.FirstOrDefault(x => x.Name == targetParamName);

            string filterName = SelectedFilter?.Name;
            newItem.SelectedFilter =  newItem.Filters.FirstOrDefault(x => x.Name == filterName);

            App.IsRefreshing = false;

            return newItem;
        }

    }

    [Obfuscation(Exclude = true)]
    public class ExpandingContainerBridge : BaseParameterBridge
    {
        /// <summary>
        /// Same container-type list as the other row type, rebuilt in the constructor and not
        /// stored in XML.
        /// </summary>
        private ObservableCollection<ContainerType> _containerTypes;
        [XmlIgnore]
        public ObservableCollection<ContainerType> ContainerTypes
        {
            get { return _containerTypes; }
            set
            {
                if (value != _containerTypes)
                {
                    _containerTypes = value;
                    OnPropertyChanged(nameof(ContainerTypes));
                }
            }
        }

        private int _selectedContainerTypeIndex;
        /// <summary>
        /// Unlike the other row type, changing this index only raises the change notification and
        /// starts no refresh.
        /// </summary>
        public int SelectedContainerTypeIndex
        {
            get { return _selectedContainerTypeIndex; }
            set
            {
                if (_selectedContainerTypeIndex != value)
                {
                    _selectedContainerTypeIndex = value;
                    OnPropertyChanged(nameof(SelectedContainerTypeIndex));
                }
            }
        }

        /// <summary>
        /// Excluded from XML and rebuilt from every ExpandDirection value in the constructor; only
        /// the selected index is stored.
        /// </summary>
        private ObservableCollection<ExpandDirection> _expansionTypes;
        [XmlIgnore]
        public ObservableCollection<ExpandDirection> ExpansionTypes
        {
            get { return _expansionTypes; }
            set
            {
                if (value != _expansionTypes)
                {
                    _expansionTypes = value;
                    OnPropertyChanged(nameof(ExpansionTypes));
                }
            }
        }

        private int _selectedExpansionTypeIndex;
        public int SelectedExpansionTypeIndex
        {
            get { return _selectedExpansionTypeIndex; }
            set
            {
                if (_selectedExpansionTypeIndex != value)
                {
                    _selectedExpansionTypeIndex = value;
                    OnPropertyChanged(nameof(SelectedExpansionTypeIndex));
                }
            }
        }

        [XmlIgnore]
        public ICommand DuplicateCommand { get; set; }

        [XmlIgnore]
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// Defaults are the Space container type and the Up direction, each stored as its index in
        /// the enum's value order.
        /// </summary>
        public ExpandingContainerBridge() : base()
        {
            ContainerTypes = new ObservableCollection<ContainerType>(Enum.GetValues(typeof(ContainerType)).Cast<ContainerType>());
            SelectedContainerTypeIndex = ContainerTypes.IndexOf(ContainerType.Space);
            ExpansionTypes = new ObservableCollection<ExpandDirection>(Enum.GetValues(typeof(ExpandDirection)).Cast<ExpandDirection>());
            SelectedExpansionTypeIndex = ExpansionTypes.IndexOf(ExpandDirection.Up);
            DuplicateCommand = new RelayCommand(ExecuteDuplicate, (o) => true);
            DeleteCommand = new RelayCommand(ExecuteDelete, (o) => true);
        }

        [Obfuscation(Exclude = false)]
        public void ExecuteDelete(object param)
        {
            // Same last-row guard as the other row type, applied to the expanding view model's
            // collection.
            if (App.CurrentDoc.ExpandingContainerViewModel.ParamBridgeCollection.Count == 1)
            {
                MessageBox.Show(UiText.LastRowMessage(), UiText.DeleteRowCaption(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var item = param as ExpandingContainerBridge;
            App.CurrentDoc.ExpandingContainerViewModel.ParamBridgeCollection.Remove(item);
        }

        // duplicate item
        [Obfuscation(Exclude = false)]
        public void ExecuteDuplicate(object param)
        {
            ExpandingContainerViewModel vm = App.CurrentDoc.ExpandingContainerViewModel;

            ExpandingContainerBridge item = param as ExpandingContainerBridge;
            // As with the other row type, the copy lands just after the original, or at index 0 if
            // the original is not found.
            int index = vm.ParamBridgeCollection.IndexOf(item) + 1;

            vm.ParamBridgeCollection.Insert(index, item.GetDuplicatedParamItem());
            vm.IndexChanged?.Invoke(index);
        }

        [Obfuscation(Exclude = false)]
        ExpandingContainerBridge GetDuplicatedParamItem()
        {
            App.IsRefreshing = true;

            // Only these settings are carried over. Source and target parameter lists stay as the
            // constructor's empty collections with no selection, and OverwriteVals and CombineVals
            // keep their default of true.
            var newItem = new ExpandingContainerBridge()
            {
                UseFilters = UseFilters,
                IncludePreviousPhases = IncludePreviousPhases,
                SelectedContainerTypeIndex = SelectedContainerTypeIndex,
                SelectedExpansionTypeIndex = SelectedExpansionTypeIndex,
                TargetPhases = new ObservableCollection<PhaseItem>(ListCopier.DeepCopy(TargetPhases.ToList())),
                Filters = new ObservableCollection<FilterItem>(ListCopier.DeepCopy(Filters.ToList())),
            };

            // Phase and filter selections are matched by name in the new lists and become null
            // when no item has that name.
            string phaseName = SelectedTargetPhase?.Name;
            newItem.SelectedTargetPhase = newItem.TargetPhases.FirstOrDefault(x => x.Name == phaseName);

            string filterName = SelectedFilter?.Name;
            newItem.SelectedFilter = newItem.Filters.FirstOrDefault(x => x.Name == filterName);
            App.IsRefreshing = false;

            return newItem;
        }
    }
}
