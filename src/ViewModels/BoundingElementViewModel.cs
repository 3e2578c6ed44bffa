/*
 * Adds bounding-element bridges, built from the active document's links and categories, to the
 * shared link list and refreshes them through the base class.
 */
using RvRoomLink.DataModels;
using DataFactory;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using Autodesk.Revit.DB;

namespace RvRoomLink.ViewModels
{
    [Obfuscation(Exclude = true)]
    public class BoundingElementViewModel : BaseLinkViewModel
    {
        public BoundingElementViewModel()
        {
        }
        public BoundingElementViewModel(ObservableCollection<BaseLinkBridge> _data)
            : base(_data)
        {
        }
        [Obfuscation(Exclude = false)]
        public void AddBoundingElement()
        {
            var links = new ObservableCollection<LinkItem>(RoomLinkExtensions.GetLinkItems(App.Context.ActiveDocument));
            var categories = RoomLinkExtensions.GetCategoryItems(App.Context.ActiveDocument);

            var boundingElemBridge = new BoundingElementBridge(categories, links);
            LinkBridgeCollection.Add(boundingElemBridge);
            // After the add the collection is non-empty, so the refresh replaces the new bridge's
            // links with a deep copy and rebuilds its phases and filters.
            RefreshLinks();
        }
        [Obfuscation(Exclude = false)]
        public void RefreshLinks()
        {
            RefreshLinkBridges();
        }
    }
}
