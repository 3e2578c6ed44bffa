/*
 * Stores the whole per-document state of the add-in (app name, execution flag and seven view
 * models) and writes it to or reads it from XML. The parameterized constructor builds fresh view
 * models from the active Revit document, using InitLinkedElements and InitBoundingElements for the
 * element and bounding sections. Load checks that the file belongs to the current app, rewrites
 * old element names, deserializes, and fills in missing element or bounding view models. After
 * loading, the three Refresh methods rebuild command bindings and reselect chosen items by name
 * against the current collections of App.CurrentDoc.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using RvRoomLink.ViewModels;
using System.IO;
using System;
using System.Collections.Generic;
using DataFactory;

namespace RvRoomLink.DataModels
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class DocData
    {
        public string AppName { get; set; }

        public bool Executed { get; set; }

        public LinkViewModel LinkModel { get; set; }
        public ParamViewModel ParamModel { get; set; }
        public OptionViewModel OptionsModel { get; set; }
        public ElementLinkViewModel LinkedElementsViewModel { get; set; }
        public ContainerParamViewModel ContainerParamViewModel { get; set; }
        public BoundingElementViewModel BoundingElementsViewModel { get; set; }
        public ExpandingContainerViewModel ExpandingContainerViewModel { get; set; }

        /// <summary>
        /// Left out of the XML and set from App.Context by the initializer, which also runs when
        /// XmlSerializer creates the object through the parameterless constructor.
        /// </summary>
        [XmlIgnore]
        public AddinCore.AddinContext RvbUtils { get; set; } = App.Context;

        /// <summary>
        /// Builds a new state for the active document: an empty link model, one parameter bridge
        /// over catData, and the element and bounding sections. The parameter bridge and both
        /// sections are given the same targetPhases collection instance.
        /// </summary>
        public DocData(ObservableCollection<CatItem> catData)
        {
            AppName = App.Context.AppName;
            OptionsModel = new OptionViewModel();
            LinkModel = new LinkViewModel(new ObservableCollection<BaseLinkBridge>());

            ObservableCollection<PhaseItem> targetPhases = RoomLinkExtensions.GetPhaseItems(App.Context.ActiveDocument);

            ParameterBridgeItem paramBridge = new ParameterBridgeItem(catData){ TargetPhases = targetPhases };
            ParamModel = new ParamViewModel(new ObservableCollection<BaseParameterBridge>() { paramBridge });

            List<LinkItem> allLinks = RoomLinkExtensions.GetLinkItems(App.Context.ActiveDocument);
            
            InitLinkedElements(catData, targetPhases, allLinks);
            InitBoundingElements(catData, targetPhases, allLinks);
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public void InitLinkedElements(ObservableCollection<CatItem> catData, ObservableCollection<PhaseItem> targetPhases, List<LinkItem> allLinks)
        {
            // allLinks is passed through ListCopier.DeepCopy instead of being shared, and
            // InitBoundingElements makes its own copy in the same way.
            ObservableCollection<LinkItem> deepCopyLinks = new ObservableCollection<LinkItem>(AppServices.ListCopier.DeepCopy(allLinks));
            ElementLinkBridge elementLinkBridge = new ElementLinkBridge(catData, deepCopyLinks);
            LinkedElementsViewModel = new ElementLinkViewModel(new ObservableCollection<BaseLinkBridge>() { elementLinkBridge });

            //ContainerParameterModel
            ContainerParameterBridge containerBridge = new ContainerParameterBridge() { TargetPhases = targetPhases };
            ContainerParamViewModel = new ContainerParamViewModel(new ObservableCollection<BaseParameterBridge>() { containerBridge });
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public void InitBoundingElements(ObservableCollection<CatItem> catData, ObservableCollection<PhaseItem> targetPhases, List<LinkItem> allLinks)
        {
            ObservableCollection<LinkItem> deepCopyLinks = new ObservableCollection<LinkItem>(AppServices.ListCopier.DeepCopy(allLinks));
            BoundingElementBridge boundingBridge = new BoundingElementBridge(catData, deepCopyLinks);
            BoundingElementsViewModel = new BoundingElementViewModel(new ObservableCollection<BaseLinkBridge>() { boundingBridge });

            // BoundingParameterModel
            ExpandingContainerBridge expandingBridge = new ExpandingContainerBridge() { TargetPhases = targetPhases };
            ExpandingContainerViewModel = new ExpandingContainerViewModel(new ObservableCollection<BaseParameterBridge>() { expandingBridge });
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. It leaves every view model null, and
        /// Load checks for that after deserializing.
        /// </summary>
        public DocData()
        {}

        [System.Reflection.Obfuscation(Exclude = false)]
        public void Save(string file)
        {
            // Serializes the whole object, including all view models, replacing any existing file
            // content. The writer is disposed even if serialization throws.
            using (StreamWriter sw = new StreamWriter(file))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(DocData));
                xmlSerializer.Serialize(sw, this);
            }
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public static DocData Load(string file)
        {
            // The file read and LoadXml run outside the try below, so their exceptions reach the
            // caller instead of yielding null.
            string content = File.ReadAllText(file);

            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.LoadXml(content);

            System.Xml.XmlNode appNode = xmlDoc.SelectSingleNode(UiText.DocDataRootPath());
            if (appNode == null) return null;

            // The app name is expected as the first child of the root node. A file whose name
            // differs from App.CurrentDoc.AppName is rejected with null.
            System.Xml.XmlNode appNameNode = appNode.FirstChild;
            if (appNameNode == null) return null;
            if (appNameNode.InnerText != App.CurrentDoc.AppName) return null;

            // ersetzten alter Namen
            if (content.Contains(UiText.OldLinkModelName()))
            {
                // Old element names are replaced in the raw text before deserializing, so older
                // files map onto the present properties. All five pairs are replaced, but only
                // when the old link model name occurs.
                content = content.Replace(UiText.OldLinkModelName(), UiText.LinkModelName())
                    .Replace(UiText.OldParamModelName(), UiText.ParamModelName())
                    .Replace(UiText.OldOptionsModelName(), UiText.OptionsModelName())
                    .Replace(UiText.OldLinkBridgeCollectionName(), UiText.LinkBridgeCollectionName())
                    .Replace(UiText.OldParamBridgeCollectionName(), UiText.ParamBridgeCollectionName());
            }

            // Eingelesene doc ggf. ergänzen
            DocData doc = null;
            using (StringReader sr = new StringReader(content))
            {
                try
                {
                    XmlSerializer xmlS = new XmlSerializer(typeof(DocData));

                    doc = xmlS.Deserialize(sr) as DocData;

                    // Missing sections are filled in only when the link model holds at least one
                    // bridge; otherwise the loaded object is returned as it is.
                    if (doc?.LinkModel?.LinkBridgeCollection?.Count > 0)
                    {
                        // If either view model of a section is null, both view models of that
                        // section are rebuilt from the active document, replacing the loaded one.
                        if (doc.LinkedElementsViewModel == null || doc.ContainerParamViewModel == null)
                        {
                            List<LinkItem> allLinks = RoomLinkExtensions.GetLinkItems(App.Context.ActiveDocument);
                            ObservableCollection<CatItem> catData = RoomLinkExtensions.GetCategoryItems(App.Context.ActiveDocument);
                            ObservableCollection<PhaseItem> allPhase = RoomLinkExtensions.GetPhaseItems(App.Context.ActiveDocument);

                            doc.InitLinkedElements(catData, allPhase, allLinks);
                        }

                        if (doc.BoundingElementsViewModel == null || doc.ExpandingContainerViewModel == null)
                        {
                            List<LinkItem> allLinks = RoomLinkExtensions.GetLinkItems(App.Context.ActiveDocument);
                            ObservableCollection<CatItem> catData = RoomLinkExtensions.GetCategoryItems(App.Context.ActiveDocument);
                            ObservableCollection<PhaseItem> allPhase = RoomLinkExtensions.GetPhaseItems(App.Context.ActiveDocument);

                            doc.InitBoundingElements(catData, allPhase, allLinks);
                        }
                    }

                    return doc;
                }
                catch (Exception) { }
            }


            // Reached only when deserialization or the repair above threw, since the try block
            // otherwise returns.
            return null;
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public void RefreshLinkBridges()
        {
            // Bridges are cast to LinkBridgeItem and copied into a list before RefreshLinks runs,
            // so the loop works on the bridges held at that moment.
            List<LinkBridgeItem> linkBridges = App.CurrentDoc.LinkModel.LinkBridgeCollection.Cast<LinkBridgeItem>().ToList();
            App.CurrentDoc.LinkModel.RefreshLinks();

            foreach (LinkBridgeItem item in linkBridges)
            {
                // Commands are recreated for each bridge, bound to that bridge's own delete and
                // duplicate methods and always executable.
                item.DeleteCommand = new AppServices.RelayCommand(item.DeleteBridge, o => true);
                item.DuplicateCommand = new AppServices.RelayCommand(item.DuplicateBridge, o => true);
            }

            List<ParameterBridgeItem> paramBridges = App.CurrentDoc.ParamModel.ParamBridgeCollection.Cast<ParameterBridgeItem>().ToList();
            foreach (ParameterBridgeItem paramBridge in paramBridges)
            {
                paramBridge.DeleteCommand = new AppServices.RelayCommand(paramBridge.DeleteParameterBridge, o => true);
                paramBridge.DuplicateCommand = new AppServices.RelayCommand(paramBridge.DuplicateParameterBridge, o => true);

                // After XML loading, a selected item is a separate object from the matching
                // collection entry, so each is swapped for the entry with the same name. For
                // example, a SelectedCat named Walls becomes the CatCollection item named Walls,
                // or null if no entry matches.
                var catName = paramBridge.SelectedCat?.Name;
                paramBridge.SelectedCat = paramBridge.CatCollection.FirstOrDefault(x => x.Name == catName);

                var pName = paramBridge.SelectedSourceParam?.Name;
                paramBridge.SelectedSourceParam = paramBridge.SourceParams.FirstOrDefault(x => x.Name == pName);

                var elName = paramBridge.SelectedElemCountParam?.Name;
                // The element count parameter is matched against SourceParams, the same list used
                // for the source parameter.
                paramBridge.SelectedElemCountParam = paramBridge.SourceParams.FirstOrDefault(x => x.Name == elName);

                var tName = paramBridge.SelectedTargetParam?.Name;
                paramBridge.SelectedTargetParam = paramBridge.TargetParams.FirstOrDefault(x => x.Name == tName);

                var pdName = paramBridge.SelectedTargetPhase?.Name;
                paramBridge.SelectedTargetPhase = paramBridge.TargetPhases.FirstOrDefault(x => x.Name == pdName);
            }

            // Runs once, after every parameter bridge has its commands and selections restored,
            // and receives all parameter bridges.
            BridgeExtensions.WarnUnusedFilters(App.CurrentDoc.ParamModel.ParamBridgeCollection.ToList());
        }


        [System.Reflection.Obfuscation(Exclude = false)]
        public void RefreshElementLinks()
        {
            // Same pattern as RefreshLinkBridges, for the element link section; here each link
            // bridge reselects only its category.
            List<ElementLinkBridge> linkBridges = App.CurrentDoc.LinkedElementsViewModel.LinkBridgeCollection.Cast<ElementLinkBridge>().ToList();
            App.CurrentDoc.LinkedElementsViewModel.RefreshLinks();

            foreach (ElementLinkBridge item in linkBridges)
            {
                var catName = item.SelectedCat?.Name;
                item.SelectedCat = item.CatCollection.FirstOrDefault(x => x.Name == catName);

                item.DeleteCommand = new AppServices.RelayCommand(item.DeleteBridge, o => true);
                item.DuplicateCommand = new AppServices.RelayCommand(item.DuplicateBridge, o => true);
            }

            List<ContainerParameterBridge> paramBridges = App.CurrentDoc.ContainerParamViewModel.ParamBridgeCollection.Cast<ContainerParameterBridge>().ToList();
            foreach (ContainerParameterBridge paramBridge in paramBridges)
            {
                // Container bridges bind ExecuteDelete and ExecuteDuplicate rather than the
                // DeleteParameterBridge and DuplicateParameterBridge pair.
                paramBridge.DeleteCommand = new AppServices.RelayCommand(paramBridge.ExecuteDelete, o => true);
                paramBridge.DuplicateCommand = new AppServices.RelayCommand(paramBridge.ExecuteDuplicate, o => true);

                var pName = paramBridge.SelectedSourceParam?.Name;
                paramBridge.SelectedSourceParam = paramBridge.SourceParams.FirstOrDefault(x => x.Name == pName);

                var tName = paramBridge.SelectedTargetParam?.Name;
                paramBridge.SelectedTargetParam = paramBridge.TargetParams.FirstOrDefault(x => x.Name == tName);

                var pdName = paramBridge.SelectedTargetPhase?.Name;
                paramBridge.SelectedTargetPhase = paramBridge.TargetPhases.FirstOrDefault(x => x.Name == pdName);
            }

            BridgeExtensions.WarnUnusedFilters(App.CurrentDoc.ContainerParamViewModel.ParamBridgeCollection.ToList());
        }
        [System.Reflection.Obfuscation(Exclude = false)]
        public void RefreshBoundingElements()
        {
            // Same pattern for the bounding section; the expanding container bridges reselect only
            // their target phase.
            List<BoundingElementBridge> linkBridges = App.CurrentDoc.BoundingElementsViewModel.LinkBridgeCollection.Cast<BoundingElementBridge>().ToList();
            App.CurrentDoc.BoundingElementsViewModel.RefreshLinks();

            foreach (BoundingElementBridge item in linkBridges)
            {
                var catName = item.SelectedCat?.Name;
                item.SelectedCat = item.CatCollection.FirstOrDefault(x => x.Name == catName);

                item.DeleteCommand = new AppServices.RelayCommand(item.DeleteBridge, o => true);
                item.DuplicateCommand = new AppServices.RelayCommand(item.DuplicateBridge, o => true);
            }

            List<ExpandingContainerBridge> paramBridges = App.CurrentDoc.ExpandingContainerViewModel.ParamBridgeCollection.Cast<ExpandingContainerBridge>().ToList();
            foreach (ExpandingContainerBridge paramBridge in paramBridges)
            {
                paramBridge.DeleteCommand = new AppServices.RelayCommand(paramBridge.ExecuteDelete, o => true);
                paramBridge.DuplicateCommand = new AppServices.RelayCommand(paramBridge.ExecuteDuplicate, o => true);

                var pdName = paramBridge.SelectedTargetPhase?.Name;
                paramBridge.SelectedTargetPhase = paramBridge.TargetPhases.FirstOrDefault(x => x.Name == pdName);
            }

            BridgeExtensions.WarnUnusedFilters(App.CurrentDoc.ExpandingContainerViewModel.ParamBridgeCollection.ToList());
        }
    }
}
