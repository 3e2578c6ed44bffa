/*
 * Manages link bridges whose selection changes run the current document's parameter refresh again,
 * and fills in that callback for any bridge that lacks it.
 */
using RvRoomLink.DataModels;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Serialization;

namespace RvRoomLink.ViewModels
{
    [Obfuscation(Exclude = true)]
    public class LinkViewModel : BaseLinkViewModel
    {
        public LinkViewModel()
        {
        }
        public LinkViewModel(ObservableCollection<BaseLinkBridge> _data)
            : base(_data)
        {
        }
        [Obfuscation(Exclude = false)]
        public void AddLink()
        {
            // The bridge starts without links; the refresh below then sees a non-empty list and
            // fills them with a deep copy of the document's links.
            var linkBridgeItem = new LinkBridgeItem
            { SelectionChangedAction = () => App.CurrentDoc.ParamModel.RefreshParams() };
            LinkBridgeCollection.Add(linkBridgeItem);
            RefreshLinks();
        }
        [Obfuscation(Exclude = false)]
        public void RefreshLinks()
        {
            RefreshLinkBridges();

            foreach (var bridge in this.LinkBridgeCollection)
            {
                if (bridge.SelectionChangedAction == null)
                    bridge.SelectionChangedAction = () => App.CurrentDoc.ParamModel.RefreshParams();
            }
        }
    }
}
