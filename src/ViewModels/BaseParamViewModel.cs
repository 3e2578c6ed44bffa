/*
 * Holds a list of parameter bridges and the selected one, and offers a shared refresh that derived
 * view models run before filling in their own source and target parameters. The collection has to
 * be set before a refresh.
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
    public class BaseParamViewModel : ObservableBase
    {
        private ObservableCollection<BaseParameterBridge> _paramBridgeCollection;
        private BaseParameterBridge _selectedParamBridge;

        public ObservableCollection<BaseParameterBridge> ParamBridgeCollection
        {
            get { return _paramBridgeCollection; }
            set
            {
                if (value != _paramBridgeCollection)
                {
                    _paramBridgeCollection = value;
                    OnPropertyChanged(nameof(ParamBridgeCollection));
                }
            }
        }
        public BaseParameterBridge SelectedParamBridge
        {
            get { return _selectedParamBridge; }
            set
            {
                _selectedParamBridge = value;
                OnPropertyChanged(nameof(SelectedParamBridge));
            }
        }

        [XmlIgnore]
        [Obfuscation(Exclude = false)]
        public Action<int> IndexChanged { get; set; }

        public BaseParamViewModel()
        {

        }
        #region Constructors
        public BaseParamViewModel(ObservableCollection<BaseParameterBridge> _data)
        {
            _paramBridgeCollection = _data;
        }
        #endregion

        [Obfuscation(Exclude = false)]
        public virtual void RefreshParamBridges()
        {
            // Warns once over a list copy of the whole collection before any bridge reloads, so
            // the check sees the filters as they were before this refresh.
            BridgeExtensions.WarnUnusedFilters(ParamBridgeCollection.ToList());

            foreach (var pmBridge in ParamBridgeCollection)
            {
                pmBridge.LoadFilters();
                pmBridge.LoadTargetPhases();
            }
        }
    }
}
