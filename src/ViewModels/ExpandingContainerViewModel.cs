/*
 * Manages expanding-container bridges. Its refresh adds nothing to the shared base refresh of
 * filters and target phases.
 */
using RvRoomLink.DataModels;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Serialization;

namespace RvRoomLink.ViewModels
{
    [Obfuscation(Exclude = true)]
    public class ExpandingContainerViewModel : BaseParamViewModel
    {
        public ExpandingContainerViewModel()
        {
        }

        public ExpandingContainerViewModel(ObservableCollection<BaseParameterBridge> paramBridges)
            : base(paramBridges)
        {
        }
        [Obfuscation(Exclude = false)]
        public void RefreshExpandingContainers()
        {
            base.RefreshParamBridges();
        }
        [Obfuscation(Exclude = false)]
        public void AddExpandingContainer()
        {
            // The new bridge is added first, so the refresh that follows loads its filters and
            // phases along with the rest.
            var paramBridgeItem = new ExpandingContainerBridge();

            ParamBridgeCollection.Add(paramBridgeItem);
            RefreshExpandingContainers();
        }
    }
}
