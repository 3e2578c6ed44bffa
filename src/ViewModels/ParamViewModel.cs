/*
 * Refreshes parameter bridges against the current document's link bridges. Source parameters come
 * from the link bridges' links and target parameters from each bridge's selected category.
 * Element-count parameters are recomputed last from the refreshed sources. Link bridges call
 * RefreshParams when their selection changes.
 */
using RvRoomLink.DataModels;
using DataFactory;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace RvRoomLink.ViewModels
{
    [Obfuscation(Exclude = true)]
    public class ParamViewModel : BaseParamViewModel
    {
        public ParamViewModel()
        {
        }

        public ParamViewModel(ObservableCollection<BaseParameterBridge> paramBridges)
            : base(paramBridges)
        {
        }
        [Obfuscation(Exclude = false)]
        public void RefreshParams()
        {
            base.RefreshParamBridges();

            // Make a snapshot of the current link sources
            var sourcesSnapshot = App.CurrentDoc.LinkModel.LinkBridgeCollection.Cast<LinkBridgeItem>().ToList();
            // Built from a list copy of the link bridges taken just above; Cast throws if any item
            // isn't a LinkBridgeItem.
            var elemSources = RoomLinkExtensions.GetLinkSourceParams(sourcesSnapshot);

            foreach (ParameterBridgeItem pmBridge in ParamBridgeCollection)
            {
                pmBridge.RefreshSourceParams(elemSources);
                var targets = RoomLinkExtensions.GetCategoryParamItems(pmBridge.SelectedCat);
                pmBridge.RefreshTargetParams(targets);
                // Runs after RefreshSourceParams so the count parameters reflect the sources just
                // loaded; ToList hands over a copy rather than the live collection.
                pmBridge.UpdateElemCountParams(pmBridge.SourceParams.ToList());

            }
        }
        [Obfuscation(Exclude = false)]
        public void AddParam()
        {
            var categories = RoomLinkExtensions.GetCategoryItems(App.Context.ActiveDocument);
            var paramBridgeItem = new ParameterBridgeItem(categories);

            ParamBridgeCollection.Add(paramBridgeItem);
            RefreshParams();
        }
    }
}
