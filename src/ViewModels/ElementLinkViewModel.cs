/*
 * Manages element link bridges and wires each one so that a change of selection runs the container
 * refresh again on the current document. This keeps container source parameters in line with the
 * chosen element links.
 */
using RvRoomLink.DataModels;
using DataFactory;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace RvRoomLink.ViewModels
{
    [Obfuscation(Exclude = true)]
    public class ElementLinkViewModel : BaseLinkViewModel
    {
        public ElementLinkViewModel()
        {
        }
        public ElementLinkViewModel(ObservableCollection<BaseLinkBridge> _data)
            : base(_data)
        {
        }
        [Obfuscation(Exclude = false)]
        public void AddElementLink()
        {
            var links = new ObservableCollection<LinkItem>(RoomLinkExtensions.GetLinkItems(App.Context.ActiveDocument));
            var categories = RoomLinkExtensions.GetCategoryItems(App.Context.ActiveDocument);

            var elemLinkBridge = new ElementLinkBridge(categories, links)
            { SelectionChangedAction = () => App.CurrentDoc.ContainerParamViewModel.RefreshContainers() };
            LinkBridgeCollection.Add(elemLinkBridge);
            RefreshLinks();
        }

        [Obfuscation(Exclude = false)]
        public void RefreshLinks()
        {
            RefreshLinkBridges();

            // Only null actions are filled in, so a bridge keeps any action it already has and
            // refreshing again changes nothing.
            foreach (var bridge in this.LinkBridgeCollection)
            {
                if (bridge.SelectionChangedAction == null)
                    bridge.SelectionChangedAction = () => App.CurrentDoc.ContainerParamViewModel.RefreshContainers();
            }
        }
    }
}
