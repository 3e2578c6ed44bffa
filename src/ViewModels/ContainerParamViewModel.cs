/*
 * Keeps container parameter bridges in step with the element link bridges. Source parameters come
 * from the current document's LinkedElementsViewModel, and target parameters come from each
 * bridge's selected container type. Element link bridges call RefreshContainers when their
 * selection changes.
 */
using RvRoomLink.DataModels;
using DataFactory;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Autodesk.Revit.DB;

namespace RvRoomLink.ViewModels
{
    [Obfuscation(Exclude = true)]
    public class ContainerParamViewModel : BaseParamViewModel
    {
        public ContainerParamViewModel()
        {
        }

        public ContainerParamViewModel(ObservableCollection<BaseParameterBridge> paramBridges)
            : base(paramBridges)
        {
        }
        [Obfuscation(Exclude = false)]
        public void RefreshContainers()
        {
            base.RefreshParamBridges();
            // Make a snapshot of the current element link sources
            var sourcesSnapshot = App.CurrentDoc.LinkedElementsViewModel.LinkBridgeCollection.Cast<ElementLinkBridge>().ToList();
            var elemSources = RoomLinkExtensions.GetElementLinkSourceParams(sourcesSnapshot);

            foreach (ContainerParameterBridge pmBridge in ParamBridgeCollection)
            {
                pmBridge.RefreshSourceParams(elemSources);
                // SelectedContainerTypeIndex must be a valid index into ContainerTypes, or this
                // lookup throws.
                var type = pmBridge.ContainerTypes[pmBridge.SelectedContainerTypeIndex];
                var targets = RoomLinkExtensions.GetTargetParamItems(type);
                pmBridge.RefreshTargetParams(targets);
            }
        }
        [Obfuscation(Exclude = false)]
        public void AddContainer()
        {
            var paramBridgeItem = new ContainerParameterBridge();

            ParamBridgeCollection.Add(paramBridgeItem);
            // The new bridge is added before the refresh, so it receives source and target
            // parameters along with the rest.
            RefreshContainers();
        }
    }
}
