/*
 * Runs three Revit update commands and supplies the helpers they share: copying room or space
 * parameter values onto the elements they contain, copying element values into the containers
 * around them, and raising or lowering room and space limits to the nearest bounding element. Each
 * command builds link sources, collects element ids per bridge row and sizes the progress monitor.
 * It then runs one Transaction per bridge inside a TransactionGroup, rolls the whole group back on
 * cancel and otherwise assimilates it. Finally it stores the ResultItem list in
 * App.Context.ResultsItems and opens a sorted results window. The file also copies edit-row
 * settings onto bridge objects and provides WPF flash animations for item controls.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using AddinCore;
using AppServices;
using RevitHelpers;
using RvUtils;
using RvUtils.Components;
using RevitLinkModels;
using RvRoomLink;
using RvRoomLink.DataModels;
using RvRoomLink.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ResultItem = RvUtils.DataModels.ResultItem;
using Color = System.Windows.Media.Color;
using ExpandDirection = RvRoomLink.DataModels.ExpandDirection;

namespace DataFactory
{
   public static class BridgeExtensions
    {
        /// <summary>
        /// Copies the edit row's settings onto a parameter bridge. The filter and the element-count
        /// parameter are looked up by name in the bridge's own Filters and SourceParams lists, so
        /// the bridge ends up holding its own instances. If no name matches, the property becomes
        /// null.
        /// </summary>
        public static void ApplyEditRowToItem(this ParameterBridgeItem paramBridge, EditRowViewModel editRow)
        {
            paramBridge.UseFilters = editRow.UseFilters;
            // When the row has no selected filter, the comparison is against a null name, so the
            // result is null unless some filter has a null Name.
            paramBridge.SelectedFilter = paramBridge.Filters.FirstOrDefault(f => f.Name == editRow.SelectedFilter?.Name);
            paramBridge.RecordElementCount = editRow.RecordElementCount;
            paramBridge.SelectedElemCountParam = paramBridge.SourceParams.FirstOrDefault(p => p.Name == editRow.SelectedElemCountParam?.Name);
        }

        /// <summary>
        /// Like ApplyEditRowToItem, but also copies CombineElementValues into CombineVals.
        /// RunContainerBridge reads that flag to decide whether values after the first are added
        /// into a container.
        /// </summary>
        public static void ApplyEditRowToContainer(this ContainerParameterBridge paramBridge, EditRowViewModel editRow)
        {
            paramBridge.UseFilters = editRow.UseFilters;
            paramBridge.CombineVals = editRow.CombineElementValues;
            paramBridge.SelectedFilter = paramBridge.Filters.FirstOrDefault(f => f.Name == editRow.SelectedFilter?.Name);
        }

        /// <summary>
        /// The remaining ApplyEditRowTo* overloads copy only the filter switch and the filter,
        /// again resolved by name against the target bridge's own Filters list.
        /// </summary>
        public static void ApplyEditRowToExpanding(this ExpandingContainerBridge paramBridge, EditRowViewModel editRow)
        {
            paramBridge.UseFilters = editRow.UseFilters;
            paramBridge.SelectedFilter = paramBridge.Filters.FirstOrDefault(f => f.Name == editRow.SelectedFilter?.Name);
        }

        public static void ApplyEditRowToElementLink(this ElementLinkBridge linkBridge, EditRowViewModel editRow)
        {
            linkBridge.UseFilters = editRow.UseFilters;
            linkBridge.SelectedFilter = linkBridge.Filters.FirstOrDefault(f => f.Name == editRow.SelectedFilter?.Name);
        }

        public static void ApplyEditRowToBounding(this BoundingElementBridge linkBridge, EditRowViewModel editRow)
        {
            linkBridge.UseFilters = editRow.UseFilters;
            linkBridge.SelectedFilter = linkBridge.Filters.FirstOrDefault(f => f.Name == editRow.SelectedFilter?.Name);
        }

        public static void ApplyEditRowToLink(this LinkBridgeItem linkBridge, EditRowViewModel editRow)
        {
            linkBridge.UseFilters = editRow.UseFilters;
            linkBridge.SelectedFilter = linkBridge.Filters.FirstOrDefault(f => f.Name == editRow.SelectedFilter?.Name);
        }

        /// <summary>
        /// Looks for bridges whose selected filter no longer exists in the active document and
        /// lists those filter names in one TaskDialog. Names are compared by exact, case-sensitive
        /// string equality.
        /// </summary>
        public static void WarnUnusedFilters(this List<BaseParameterBridge> paramBridgeCollection)
        {
            var filtersInDoc = new FilteredElementCollector(App.Context.ActiveDocument)
                .OfClass(typeof(ParameterFilterElement))
                .Select(f => f.Name)
                .ToList();

            var missingFilters = new HashSet<string>();

            foreach (var paramBridge in paramBridgeCollection)
            {
                // Bridges with filtering turned off, or with no filter chosen, cannot refer to a
                // missing filter and are skipped.
                bool hasFilter = paramBridge.UseFilters && paramBridge.SelectedFilter != null;

                if (!hasFilter) continue;
                if (filtersInDoc.Contains(paramBridge.SelectedFilter.Name)) continue;
                missingFilters.Add(paramBridge.SelectedFilter.Name);
            }

            // No dialog is shown when every selected filter was found.
            if (!missingFilters.Any()) return;
            var sb = new StringBuilder();
            sb.AppendLine(UiText.MissingFiltersMessage());
            foreach (var missingFilter in missingFilters.Distinct())
            {
                sb.AppendLine($"\t- {missingFilter}");
            }
            sb.AppendLine(UiText.MissingFiltersNote());

            TaskDialog.Show(UiText.MissingFiltersCaption(), sb.ToString());
        }

        /// <summary>
        /// Copies room or space parameter values onto the elements those containers hold, once for
        /// each parameter bridge row. The run stops with a warning before any transaction starts if
        /// there are no link sources or no element ids.
        /// </summary>
        public static void RunParameterBridgeUpdate(this UIApplication uiApp)
        {
            var doc = App.Context.ActiveDocument;
            // Link sources come from the link rows; with none there is nothing to match elements
            // against, so the user is warned and the command ends.
            var linkSources = RoomLinkExtensions.BuildLinkSources(doc,
                App.CurrentDoc.LinkModel.LinkBridgeCollection.ToList<BaseLinkBridge>());

            if (linkSources.Count == 0)
            {
                MessageBox.Show(UiText.NoLinkRowMessage(), UiText.WarningCaption(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Rows whose source parameter is still the placeholder entry take no part in the run.
            var parameterBridgeList = App.CurrentDoc.ParamModel.ParamBridgeCollection
                .Cast<ParameterBridgeItem>()
                .Where(x => !x.SelectedSourceParam.IsPlaceholder)
                .ToList();

            // This list is aligned by index with parameterBridgeList; the loop below relies on
            // entry i belonging to bridge i.
            var groupedElementIdList = parameterBridgeList
                .Select(x => RoomLinkExtensions.CollectElementIds(x))
                .ToList();

            var elementCount = groupedElementIdList.Sum(x => x.Count);

            if (elementCount == 0)
            {
                MessageBox.Show(UiText.NoElementsMessage(), UiText.WarningCaption(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var progressMonitor = AddinContext.GetProgressMonitor();
            // The progress range is twice the total id count. For example, bridges with 10, 5 and
            // 0 ids give 15 ids and a range of 30.
            progressMonitor.Setup(App.Context, UiText.RoomDataProgressTitle(),
                2 * elementCount, UiText.ProcessingStatus(), null, null);

            var resultsItemList = new List<ResultItem>();

            // True when any link row selects the host model (its IdInt equals App.HostLinkId);
            // this is passed on to SplitElementsByRoom.
            var hasHostLinkRow = App.CurrentDoc.LinkModel.LinkBridgeCollection
                .Any(x => x.SelectedLink.IdInt == App.HostLinkId);

            // Every bridge commits its own Transaction inside this group, so a cancel can still
            // undo the bridges already committed.
            using (var tg = new TransactionGroup(doc, UiText.RoomDataTransactionGroup()))
            {
                tg.Start();

                for (int i = 0; i < parameterBridgeList.Count; i++)
                {
                    // Cancellation is checked between bridges. The inner loops also check it and
                    // roll back their own transaction.
                    if (progressMonitor.HasCancelled())
                    {
                        break;
                    }

                    var paramBridge = parameterBridgeList[i];
                    var uniqueElemList = groupedElementIdList[i];
                    resultsItemList.AddRange(
                        paramBridge.RunRoomDataBridge(uniqueElemList, hasHostLinkRow, linkSources));

                }

                // On cancel the results are discarded as well, so the results window does not list
                // changes that were rolled back.
                if (progressMonitor.HasCancelled()) //rollback if get cancelled
                {
                    resultsItemList.Clear();
                    tg.RollBack();
                }
                else
                {
                    // Assimilate merges all per-bridge transactions into one undo step; it runs
                    // only while the group is still in the Started state.
                    if (tg.GetStatus() == TransactionStatus.Started) tg.Assimilate();
                }

            }

            progressMonitor.ResetWindow();

            // Results are stored on the context before the window opens; the window sorts them
            // ascending by ResultSortProperty.
            App.Context.ResultsItems = resultsItemList;

            var sortingOption = new List<SortDescription> { new SortDescription(UiText.ResultSortProperty(), ListSortDirection.Ascending) };
            App.Context.ShowWindow(new SortedListWindow(App.Context, sortingOption, null), true);
        }

        /// <summary>
        /// Writes one bridge's source value from each container onto the target parameter of every
        /// element in it. Elements with no container go to EnumerateElements instead. Everything
        /// runs in one Transaction that is committed at the end, or rolled back on cancel.
        /// </summary>
        private static List<ResultItem> RunRoomDataBridge(
            this BaseParameterBridge paramBridge, 
            List<ElementId> uniqueElementIds, 
            bool hasHostLinkRow, 
            List<LinkTransformContext> linkSources)
        {
            var (filteredDocElemDict, filteredLinkElemList) = RoomLinkExtensions.SplitElementsByRoom(paramBridge, uniqueElementIds, linkSources, hasHostLinkRow);
            // If the split gives nothing usable, the bridge contributes no results and opens no
            // transaction.
            if (filteredDocElemDict == null || filteredLinkElemList == null) return new List<ResultItem>();

            var doc = App.Context.ActiveDocument;
            string sourceParam = paramBridge.SelectedSourceParam.Name;
            string targetParam = paramBridge.SelectedTargetParam.Name;
            // copyValues is true when overwriting is off; VerifyParameter then rejects targets
            // that already hold a value.
            bool copyValues = !paramBridge.OverwriteVals;
            var progressMonitor = AddinContext.GetProgressMonitor();

            var distributeVals = false;
            string selectedElemCountParamName = null;
            // Only ParameterBridgeItem carries value distribution and element-count options; other
            // bridge types run with distribution off and no count parameter.
            if (paramBridge is ParameterBridgeItem paramBridgeItem)
            {
                distributeVals = paramBridgeItem.DistributeValue;
                if (paramBridgeItem.RecordElementCount && paramBridgeItem.SelectedElemCountParam != null)
                    selectedElemCountParamName = paramBridgeItem.SelectedElemCountParam.Name;
            }

            var currentResultList = new List<ResultItem>();

            using (var t = new Transaction(doc, UiText.RoomDataTransaction()))
            {
                t.Start();

                // EnumerateElements returns null when the user cancels. The cancel check below
                // runs before AddRange, which would throw on a null list.
                var errorLogList = doc.EnumerateElements(filteredLinkElemList, targetParam, copyValues);

                if (progressMonitor.HasCancelled())
                {
                    t.RollBack();
                    // Nothing has been added to the list at this point, so the return value is
                    // empty.
                    return currentResultList;
                }

                currentResultList.AddRange(errorLogList);

                foreach (var kv in filteredDocElemDict)
                {
                    // The number of elements in this container; it is written to the count
                    // parameter and passed on to the value copy.
                    var elementCount = kv.Value.Count;

                    var documentElement = kv.Key;

                    // The source parameter is looked up once per container. If it is missing, each
                    // element in that container gets a MissingRoomSourceParam result.
                    var sourceParamObj = documentElement.LookupParameter(sourceParam);

                    // The count is written only when a count parameter was chosen and the
                    // container's document is not a linked one. A container holding 4 elements
                    // gets the string "4".
                    if (selectedElemCountParamName != null && !documentElement.Document.IsLinked)
                    {
                        var elemCountParam = documentElement.LookupParameter(selectedElemCountParamName);
                        if (elemCountParam != null)
                        {
                            var recorded = AssemblyHelper.SetFromString(elemCountParam, elementCount.ToString());
                            if (recorded) currentResultList.AddResultItem(documentElement, UiText.ElementCountWritten() + selectedElemCountParamName + UiText.QuoteEnd());
                        }
                    }

                    foreach (var element in kv.Value)
                    {
                        // Null or deleted elements are logged without id or name, because
                        // AddResultItem needs a valid element.
                        if (element == null || !element.IsValidObject)
                        {
                            currentResultList.Add(new ResultItem { Result = UiText.ElementNotValid() });
                            continue;
                        }

                        // On cancel this bridge's transaction is rolled back and its results
                        // dropped; the caller then sees HasCancelled and rolls back the group.
                        if (progressMonitor.UpdateStatus($"{UiText.ProcessingElement()}{element.Id}") == ExecutionResult.Cancelled)
                        {
                            t.RollBack();
                            return new List<ResultItem>();
                        }

                        if (sourceParamObj == null)
                        {
                            currentResultList.AddResultItem(element, UiText.MissingRoomSourceParam() + sourceParam + UiText.QuoteEnd());
                            continue;
                        }

                        // When VerifyParameter refuses the target it logs its own reason, so the
                        // element also gets the NotWritten entry below: two rows for one element.
                        var targetParamObj = element.VerifyParameter(targetParam, copyValues, currentResultList);
                        if (targetParamObj == null)
                        {
                            currentResultList.AddResultItem(element, UiText.NotWritten() + targetParam + UiText.QuoteEnd());
                            continue;
                        }

                        // SetValueFromParameter receives the distribution flag and the container's
                        // element count; its return value picks the result text.
                        var recordedVal = ParameterExtensions.SetValueFromParameter(targetParamObj, sourceParamObj, distributeVals, elementCount);

                        if (recordedVal)
                        {
                            currentResultList.AddResultItem(element, UiText.ValueWritten() + targetParam + UiText.QuoteEnd());
                            continue;
                        }

                        currentResultList.AddResultItem(element, UiText.CouldNotWrite() + targetParam + UiText.QuoteEnd());
                    }
                }

                t.Commit();
            }

            return currentResultList;
        }

        /// <summary>
        /// Handles elements that were matched to no container. For each element from this document
        /// whose target parameter passes VerifyParameter, it writes the configured default value
        /// when there is one and the target stores text, and otherwise logs that the value is
        /// unchanged. Returns null if the user cancels.
        /// </summary>
        private static List<ResultItem> EnumerateElements(this Document doc, List<Element> uniqueElementList, string targetParam, bool copyValues)
        {
            List<ResultItem> currentResultList = new List<ResultItem>();
            var defaultVal = App.CurrentDoc.OptionsModel.DefaultVal;
            var progressMonitor = AddinContext.GetProgressMonitor();

            foreach (var element in uniqueElementList)
            {
                // Elements from other documents are skipped by comparing PathName, so only
                // elements of this document are touched.
                if (element.Document.PathName != doc.PathName) continue;

                if (progressMonitor.UpdateStatus($"{UiText.ProcessingElement()}{element.Id}") == ExecutionResult.Cancelled) return null;

                var targetParamObj = element.VerifyParameter(targetParam, copyValues, currentResultList);

                if (targetParamObj == null)
                {
                    continue;
                }

                // The default applies only to string targets; numeric or id targets keep their
                // value and get the unchanged entry.
                if (defaultVal != null && targetParamObj.StorageType == StorageType.String)
                {
                    targetParamObj.Set(defaultVal);
                    continue;
                }

                currentResultList.AddResultItem(element, UiText.NoContainerMatched() + element.Name + UiText.ValueUnchanged());
            }

            return currentResultList;
        }

        //verify the parameter exists, is writable, and if editing an empty val
        private static Parameter VerifyParameter(this Element element, string paramName, bool copyValues, List<ResultItem> currentResultList)
        {
            // Checks run in this order: parameter missing, read-only, then existing value kept
            // when overwrite is off. Each failed check logs exactly one result and returns null;
            // otherwise the writable parameter is returned.
            var param = element.LookupParameter(paramName);

            if (param == null)
            {
                currentResultList.AddResultItem(element, UiText.MissingParameter() + paramName + UiText.QuoteEnd());
                return null;
            }

            if (param.IsReadOnly)
            {
                currentResultList.AddResultItem(element, UiText.ReadOnlyParameter() + paramName + UiText.QuoteEnd());
                return null;
            }

            if (copyValues && RoomLinkExtensions.HasStorageValue(param))
            {
                currentResultList.AddResultItem(element, UiText.KeptValue() + paramName + UiText.OverwriteOff());
                return null;
            }

            return param;
        }

        /// <summary>
        /// Works in the opposite direction to RunParameterBridgeUpdate: values from elements, in
        /// the host or in links, are written into the containers around them. The link rows come
        /// from LinkedElementsViewModel.
        /// </summary>
        public static void RunContainerParameterUpdate(this UIApplication uiApp)
        {
            var doc = App.Context.ActiveDocument;
            var linkBridges = App.CurrentDoc.LinkedElementsViewModel.LinkBridgeCollection.ToList<BaseLinkBridge>();
            var linkSources = RoomLinkExtensions.BuildLinkSources(doc, linkBridges);

            if (linkSources.Count == 0)
            {
                MessageBox.Show(UiText.NoElementRowMessage(), UiText.WarningCaption(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var parameterBridgeList = App.CurrentDoc.ContainerParamViewModel.ParamBridgeCollection
                .Cast<ContainerParameterBridge>()
                .Where(x => !x.SelectedSourceParam.IsPlaceholder)
                .ToList();

            var groupedElementIdList = parameterBridgeList
                .Select(x => RoomLinkExtensions.CollectElementIds(x))
                .ToList();

            var elementCount = groupedElementIdList.Sum(x => x.Count);

            if (elementCount == 0)
            {
                MessageBox.Show(UiText.NoContainersMessage(), UiText.WarningCaption(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The progress range is the bridge count times the number of link element ids. For
            // example, 2 bridges and sources with 40 and 10 ids give 100.
            var linkedElemCount = linkSources.Sum(x => x.ElementIds.Count);

            var resultsItemList = new List<ResultItem>();

            var progressMonitor = AddinContext.GetProgressMonitor();
            progressMonitor.Setup(App.Context, UiText.ElementDataProgressTitle(),
                parameterBridgeList.Count * linkedElemCount, UiText.ProcessingStatus(), null, null);

            using (var tg = new TransactionGroup(doc, UiText.ElementDataTransactionGroup()))
            {
                tg.Start();

                for (int i = 0; i < parameterBridgeList.Count; i++)
                {
                    if (progressMonitor.HasCancelled())
                    {
                        break;
                    }

                    var paramBridge = parameterBridgeList[i];
                    var uniqueElemList = groupedElementIdList[i];

                    // The container-to-elements map is rebuilt for each bridge because the split
                    // takes the bridge, and so its filter settings, as an argument.
                    var filteredDocElemDict = paramBridge.GetFilteredElementByDoc(linkBridges, linkSources);

                    resultsItemList.AddRange(
                        paramBridge.RunContainerBridge(uniqueElemList, filteredDocElemDict, linkSources));

                }

                if (progressMonitor.HasCancelled()) //rollback if get cancelled
                {
                    resultsItemList.Clear();
                    tg.RollBack();
                }
                else
                {
                    if (tg.GetStatus() == TransactionStatus.Started) tg.Assimilate();
                }

            }

            progressMonitor.ResetWindow();

            App.Context.ResultsItems = resultsItemList;

            var sortingOption = new List<SortDescription> { new SortDescription(UiText.ResultSortProperty(), ListSortDirection.Ascending) };
            App.Context.ShowWindow(new SortedListWindow(App.Context, sortingOption, null), true);
        }

        /// <summary>
        /// Merges the per-link container maps into one map from container to contained elements,
        /// appending when several links add to the same container. linkSources is read at
        /// linkBridges' positions, so the two lists must line up one to one.
        /// </summary>
        private static Dictionary<SpatialElement, List<Element>> GetFilteredElementByDoc(this ContainerParameterBridge paramBridge, List<BaseLinkBridge> linkBridges, List<LinkTransformContext> linkSources)
        {
            var progressMonitor = AddinContext.GetProgressMonitor();
            var filteredDocElemDict = new Dictionary<SpatialElement, List<Element>>();
   
            //get filtered doc element ids
            for (int i = 0; i < linkBridges.Count; i++)
            {
                var linkDoc = linkSources[i];
                var linkBridge = linkBridges[i];

                var filteredElemDict = RoomLinkExtensions.SplitLinkElementsByRoom(linkBridge, paramBridge, linkDoc);

                // The cancel check runs after the split, so the link just processed is not merged
                // and the partial map is returned.
                if (progressMonitor.HasCancelled())
                {
                    break;
                }

                foreach (var kv in filteredElemDict)
                {
                    if (!filteredDocElemDict.ContainsKey(kv.Key))
                        filteredDocElemDict[kv.Key] = new List<Element>();
                    filteredDocElemDict[kv.Key].AddRange(kv.Value);
                }
            }

            return filteredDocElemDict;
        }

        /// <summary>
        /// Fills each container's target parameter from the first contained element that has the
        /// source parameter. Later elements are either added in with AddParameterValue when
        /// CombineVals is on, or ignored. Containers that hold no elements go to EnumerateElements.
        /// </summary>
        private static List<ResultItem> RunContainerBridge(
            this BaseParameterBridge paramBridge, 
            List<ElementId> uniqueElementIds,
            Dictionary<SpatialElement, List<Element>> filteredDocElemDict,
            List<LinkTransformContext> linkSources)
        {
            var doc = App.Context.ActiveDocument;
            var sourceParam = paramBridge.SelectedSourceParam.Name;
            var targetParam = paramBridge.SelectedTargetParam.Name;
            var copyValues = !paramBridge.OverwriteVals;

            var progressMonitor = AddinContext.GetProgressMonitor();

            var eleIdList = filteredDocElemDict.Keys.Select(k => k.Id).ToList();
            // Except removes every id that has contents in the map and drops duplicates; what
            // remains are this bridge's empty containers.
            var filteredLinkElemList = uniqueElementIds.Except(eleIdList).Select(id => doc.GetElement(id)).ToList();

            var currentResultList = new List<ResultItem>();

            using (var t = new Transaction(doc, UiText.ElementDataTransaction()))
            {
                t.Start();

                var errorLogList = doc.EnumerateElements(filteredLinkElemList, targetParam, copyValues);

                if (progressMonitor.HasCancelled())
                {
                    t.RollBack();
                    return currentResultList;
                }

                currentResultList.AddRange(errorLogList);

                foreach (var kv in filteredDocElemDict)
                {
                    var documentElement = kv.Key;

                    // Containers found in the links but outside this bridge's id set are left
                    // alone.
                    if (!uniqueElementIds.Contains(documentElement.Id)) continue;

                    var targetParamObj = documentElement.VerifyParameter(targetParam, copyValues, currentResultList);
                    if (targetParamObj == null) continue;

                    for (var i = 0; i < kv.Value.Count; i++)
                    {
                        var element = kv.Value[i];

                        var sourceParamObj = element.LookupParameter(sourceParam);
                        if (sourceParamObj == null) continue;

                        // FindIndex gives the position of the first element that has the source
                        // parameter. Elements without it were already skipped above, so the first
                        // element to reach this line is that one. For [A without the parameter, B,
                        // C], B writes the value and C is handled as a later element.
                        if (i == kv.Value.FindIndex(e => e.LookupParameter(sourceParam) != null))
                        {
                            // Distribution is off and the count is 1, so the first element's value
                            // is copied as it is.
                            if (ParameterExtensions.SetValueFromParameter(targetParamObj, sourceParamObj, false, 1))
                            {
                                currentResultList.AddResultItem(documentElement, UiText.ValueWritten() + targetParam + UiText.QuoteEnd());
                                continue;
                            }

                            currentResultList.AddResultItem(documentElement, UiText.CouldNotWrite() + targetParam + UiText.QuoteEnd());
                            continue;
                        }

                        // Added values are not checked for success and produce no result row of
                        // their own.
                        if (paramBridge.CombineVals)
                        {
                            ParameterExtensions.AddParameterValue(targetParamObj, sourceParamObj);
                            continue;
                        }

                        // Without combining, only the first value counts, so the rest of this
                        // container's elements are skipped.
                        break;

                    }

                }

                t.Commit();
            }

            return currentResultList;
        }

        /// <summary>
        /// Extends rooms and spaces up, down or both, to the nearest bounding element found in the
        /// bounding-element link rows. Unlike the other two commands, every bridge row is used, and
        /// the group is assimilated without a status check.
        /// </summary>
        public static void RunExpandingContainerUpdate(this UIApplication uiApp)
        {
            var doc = App.Context.ActiveDocument;
            var linkBridges = App.CurrentDoc.BoundingElementsViewModel.LinkBridgeCollection.ToList<BaseLinkBridge>();
            var linkSources = RoomLinkExtensions.BuildLinkSources(doc, linkBridges);

            if (linkSources.Count == 0)
            {
                MessageBox.Show(UiText.NoElementRowMessage(), UiText.WarningCaption(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var parameterBridgeList = App.CurrentDoc.ExpandingContainerViewModel.ParamBridgeCollection
                .Cast<ExpandingContainerBridge>()
                .ToList();

            var groupedElementIdList = parameterBridgeList
                .Select(x => RoomLinkExtensions.CollectElementIds(x))
                .ToList();

            var elementCount = groupedElementIdList.Sum(x => x.Count);

            if (elementCount == 0)
            {
                MessageBox.Show(UiText.NoContainersMessage(), UiText.WarningCaption(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var resultsItemList = new List<ResultItem>();

            var progressMonitor = AddinContext.GetProgressMonitor();
            // Here the progress range is just the total id count, one step per container per phase
            // pass.
            progressMonitor.Setup(App.Context, UiText.ExtendProgressTitle(),
                elementCount, UiText.ProcessingStatus(), null, null);

            using (var tg = new TransactionGroup(doc, UiText.ExtendTransaction()))
            {
                tg.Start();

                for (int i = 0; i < parameterBridgeList.Count; i++)
                {
                    if (progressMonitor.HasCancelled())
                    {
                        break;
                    }

                    var paramBridge = parameterBridgeList[i];
                    var uniqueElemList = groupedElementIdList[i];

                    resultsItemList.AddRange(
                        paramBridge.RunExpandingBridge(uniqueElemList,linkSources));

                }

                if (progressMonitor.HasCancelled()) //rollback if get cancelled
                {
                    resultsItemList.Clear();
                    tg.RollBack();
                }
                else tg.Assimilate();
            }

            progressMonitor.ResetWindow();

            App.Context.ResultsItems = resultsItemList;

            var sortingOption = new List<SortDescription> { new SortDescription(UiText.ResultSortProperty(), ListSortDirection.Ascending) };
            App.Context.ShowWindow(new SortedListWindow(App.Context, sortingOption, null), true);
        }


        /// <summary>
        /// For each target phase this creates a temporary phased 3D view and phase filter, builds a
        /// reference intersector on that view and tries to extend every container. A container
        /// extended in one phase is recorded in updatedIds and skipped in later phases.
        /// </summary>
        private static List<ResultItem> RunExpandingBridge(
            this ExpandingContainerBridge paramBridge,
            List<ElementId> uniqueElementIds,
            List<LinkTransformContext> linkSources)
        {
            var doc = App.Context.ActiveDocument;

            var currentResultList = new List<ResultItem>();

            var updatedIds = new List<ElementId>();

            var progressMonitor = AddinContext.GetProgressMonitor();

            // SelectedExpansionTypeIndex must be a valid index into ExpansionTypes, or this line
            // throws.
            var expansionType = paramBridge.ExpansionTypes[paramBridge.SelectedExpansionTypeIndex];

            // Link sources are grouped by LinkId, once as whole contexts and once as their
            // bounding category ids.
            var (filteredDocElemDict, 
                excludeFilteredElementIdDict) 
                = linkSources.GroupLinkedElements();

            using (var t = new Transaction(doc, UiText.ExtendTransaction()))
            {
                t.Start();

                foreach (var phaseId in RoomLinkExtensions.GetTargetPhaseIds(paramBridge))
                {
                    // The view and filter are created in the same transaction, so they disappear
                    // on rollback too.
                    var view3D = PhaseViewExtensions.CreatePhasedView3D(doc, phaseId, out PhaseFilter phaseFilter);

                    var temporaryIds = new List<ElementId>
                    {
                        view3D.Id,
                        phaseFilter.Id
                    };

                    var refIntersector = RoomLinkExtensions.CreateRoomReferenceIntersector(view3D);

                    foreach (var id in uniqueElementIds)
                    {
                        if (progressMonitor.UpdateStatus($"{UiText.ProcessingElement()}{id}") == ExecutionResult.Cancelled)
                        {
                            t.RollBack();
                            // Rolling back also removes the temporary view and filter created for
                            // this phase.
                            return new List<ResultItem>();
                        }

                        if (updatedIds.Contains(id))
                        {
                            continue;
                        }

                        var documentElement = doc.GetElement(id) as SpatialElement;

                        var successUpdateIntercepts = false;

                        if (expansionType == ExpandDirection.Up)
                        {
                            successUpdateIntercepts = documentElement.UpdateUpwardSpaceIntercept(refIntersector, linkSources, filteredDocElemDict,
                                excludeFilteredElementIdDict);
                        }
                        else if (expansionType == ExpandDirection.Down)
                        {
                            successUpdateIntercepts = documentElement.UpdateDownwardSpaceIntercept(refIntersector, linkSources, filteredDocElemDict,
                                excludeFilteredElementIdDict);
                        }
                        else if (expansionType == ExpandDirection.UpAndDown)
                        {
                            // Both directions are evaluated before they are combined, so the base
                            // is lowered even when the top was already raised.
                            var extendedUp = documentElement.UpdateUpwardSpaceIntercept(refIntersector, linkSources, filteredDocElemDict,
                                excludeFilteredElementIdDict);
                            var extendedDown = documentElement.UpdateDownwardSpaceIntercept(refIntersector, linkSources, filteredDocElemDict,
                                excludeFilteredElementIdDict);
                            successUpdateIntercepts = extendedUp || extendedDown;
                        }

                        if (successUpdateIntercepts)
                        {
                            currentResultList.AddResultItem(documentElement, UiText.ExtendedResult());
                            updatedIds.Add(id);
                        }
                    }

                    // The temporary view and phase filter are deleted before the next phase
                    // creates its own.
                    doc.Delete(temporaryIds);
                }

                t.Commit();
            }

            return currentResultList;
        }

        /// <summary>
        /// adjust space limit offset based on reference intercepts
        /// </summary>
        private static bool UpdateUpwardSpaceIntercept(
            this SpatialElement element, 
            ReferenceIntersector refIntersector, 
            List<LinkTransformContext> linkSources,
            Dictionary<ElementId, List<LinkTransformContext>> filteredDocElementDict,
            Dictionary<ElementId, List<ElementId>> excludeFilteredIdDict)
        {
            // The intercept offset is treated as measured from the element's base. With the level
            // at 0, the upper limit at 10, a base offset of 1 and a limit offset of 2,
            // offsetAdjustment is 10 - 0 - 1 + 2 = 11. An intercept of 14 gives offsetValue 3, so
            // LimitOffset becomes 5 and the top lands at 10 + 5 = 15, which is 0 + 1 + 14.
            var interceptData = RoomLinkExtensions.FindNearestBoundingElement(element, refIntersector, linkSources, ExpandDirection.Up, filteredDocElementDict, excludeFilteredIdDict);
            if (interceptData == null) return false;

            //get some element offset variables
            var currentLevelElevation = element.Level.ProjectElevation;
            var minForParameter = currentLevelElevation;

            var upperLimit = element.GetUpperLimit();
            // Without an upper limit level, the limit offset is taken from the element's own level
            // elevation.
            if (upperLimit != null) minForParameter = upperLimit.ProjectElevation;

            var offset = element.GetUpperOffset();

            var baseOffset = RoomLinkExtensions.GetBaseOffset(element);
            var offsetAdjustment = minForParameter - currentLevelElevation - baseOffset + offset;

            var offsetValue = interceptData.Offset - offsetAdjustment;

            if (element is Autodesk.Revit.DB.Architecture.Room room)
            {
                room.LimitOffset += offsetValue;
            }
            else if (element is Space space)
            {
                space.LimitOffset += offsetValue;
            }

            return true;
        }

        /// <summary>
        /// adjust space base offset based on reference intercepts
        /// </summary>
        private static bool UpdateDownwardSpaceIntercept(this SpatialElement element,
            ReferenceIntersector refIntersector,
            List<LinkTransformContext> linkSources,
            Dictionary<ElementId, List<LinkTransformContext>> filteredDocElementDict,
            Dictionary<ElementId, List<ElementId>> excludeFilteredIdDict)
        {
            // The intercept offset is subtracted from the base offset; for example, a base offset
            // of 0 and an intercept of 2 give a base offset of -2.
            var interceptData = RoomLinkExtensions.FindNearestBoundingElement(element, refIntersector, linkSources, ExpandDirection.Down, filteredDocElementDict, excludeFilteredIdDict);
            if (interceptData == null) return false;

            if (element is Autodesk.Revit.DB.Architecture.Room room)
            {
                room.BaseOffset -= interceptData.Offset;
            }
            else if (element is Space space)
            {
                space.BaseOffset -= interceptData.Offset;
            }

            return true;
        }

        /// <summary>
        /// Returns null for spatial elements that are neither Room nor Space; the upward
        /// calculation then falls back to the level elevation.
        /// </summary>
        private static Level GetUpperLimit(this SpatialElement element)
        {
            if (element is Autodesk.Revit.DB.Architecture.Room room)
            {
                return room.UpperLimit;
            }
            if (element is Space space)
            {
                return space.UpperLimit;
            }

            return null;
        }

        /// <summary>
        /// Other spatial element types count as having no limit offset.
        /// </summary>
        private static double GetUpperOffset(this SpatialElement element)
        {
            if (element is Autodesk.Revit.DB.Architecture.Room room)
            {
                return room.LimitOffset;
            }
            if (element is Space space)
            {
                return space.LimitOffset;
            }

            return 0;
        }

        /// <summary>
        /// Builds two maps keyed by link id: the link contexts that share that link, and their
        /// bounding category ids in the same order. Keys come from GroupBy, so ToDictionary never
        /// sees a duplicate key.
        /// </summary>
        public static (Dictionary<ElementId, List<LinkTransformContext>>, Dictionary<ElementId, List<ElementId>>)
            GroupLinkedElements(this List<LinkTransformContext> linkSources)
        {
            var filteredElementIdDict = linkSources
                .GroupBy(x => x.LinkId)
                .ToDictionary(x => x.Key, x => x.ToList());

            var excludeFilteredElementIdDict = linkSources
                .GroupBy(x => x.LinkId)
                .ToDictionary(x => x.Key, x => x.Select(y => y.BoundingCategoryId).ToList());

            return (filteredElementIdDict, excludeFilteredElementIdDict);
        }

        /// <summary>
        /// Recursively gathers geometry from an instance's symbol geometry, which is in symbol
        /// coordinates without the instance transform. It keeps solids with a volume above zero and
        /// every mesh, and descends into nested instances; other geometry is ignored.
        /// </summary>
        public static void CollectSolids(this GeometryInstance geoInst, List<Solid> solids, List<Mesh> meshes)

        {
            foreach (GeometryObject geoObject in geoInst.GetSymbolGeometry())
            {
                if (geoObject is Solid solid && RoomLinkExtensions.GetSafeVolume(solid) > 0)
                {
                    solids.Add(solid);
                    continue;
                }

                if (geoObject is Mesh mesh)
                {
                    meshes.Add(mesh);
                    continue;
                }

                if (geoObject is GeometryInstance geoObjectInstance)
                {
                    geoObjectInstance.CollectSolids(solids, meshes);
                }
            }
        }

        /// <summary>
        /// Pulsate animation.
        /// Sets/creates a mini brush for pulsating. The color should match the control background.
        /// We set/create one since app should not assume all controls will have some default background
        /// </summary>
        public static void AnimateBackgroundFlash(this ItemsControl lstView, Color animateColor, Color toColor, double duration, int repeatTime)
        {
            // A missing or frozen brush is replaced by a new one in toColor, because a frozen
            // brush cannot be animated.
            var brush = lstView.Background as SolidColorBrush;

            if (brush == null || brush.IsFrozen)
            {
                brush = new SolidColorBrush(toColor);
                lstView.Background = brush;
            }

            if (brush.IsFrozen) brush = brush.Clone();

            lstView.Background = brush;

            // Each leg of the animation lasts duration / (2 × repeatTime). With 2 seconds and 2
            // repeats, each leg is 0.5 s, each auto-reversed cycle 1 s, and the whole flash 2 s,
            // ending back at the starting color.
            var colorAnim = new ColorAnimation
            {
                From = brush.Color,
                To = animateColor,
                Duration = new Duration(TimeSpan.FromSeconds(duration / (2 * repeatTime))),
                AutoReverse = true,
                RepeatBehavior = new RepeatBehavior(repeatTime)
            };

            brush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnim);
        }

        /// <summary>
        /// Gets the brush color of a item control (list view/ list box/ combo box)
        /// </summary>
        public static Color GetBackgroundColor(this ItemsControl lstView)
        {
            // Any background that is not a SolidColorBrush, null included, is reported as white.
            var background = lstView.Background;
            if (background is SolidColorBrush brush)
            {
                return brush.Color;
            }
            return Colors.White;
        }

        /// <summary>
        /// Scrolls a particular item in the list into view and pulsates it.
        /// This assumes a virtualized ListView
        /// </summary>
        public static void FlashListViewItem(this ListView lstView, int idx, Color animateColor, double duration, int repeatTime)
        {
            // Indexes outside the item range are ignored.
            if (idx < 0 || idx >= lstView.Items.Count) return;

            //auto scroll to element if it is outside the displayed bounds.
            if (lstView.ItemContainerGenerator.ContainerFromIndex(idx) is not ListViewItem listItem)
            {
                // Scroll to the item to ensure the container is generated
                lstView.ScrollIntoView(lstView.Items[idx]);

                // Give the UI a chance to load container
                lstView.Dispatcher.InvokeAsync(() =>
                {
                    // The container is looked up again after layout at Background priority. If it
                    // is still not generated, no flash happens.
                    if (lstView.ItemContainerGenerator.ContainerFromIndex(idx) is ListViewItem loadedItem)
                    {
                        loadedItem.Pulsate(animateColor, duration, repeatTime);
                    }
                }, DispatcherPriority.Background);

                return;
            }

            listItem.Pulsate(animateColor, duration, repeatTime);
        }

        /// <summary>
        /// Same animation as AnimateBackgroundFlash, but a missing or frozen item background starts
        /// from Transparent, so the row fades to the color and back.
        /// </summary>
        private static void Pulsate(this ListViewItem listItem, Color animateColor, double duration, int repeatTime)
        {
            var brush = listItem.Background as SolidColorBrush;

            if (brush == null || brush.IsFrozen)
            {
                brush = new SolidColorBrush(Colors.Transparent);
                listItem.Background = brush;
            }

            if (brush.IsFrozen)
            {
                brush = brush.Clone();
                listItem.Background = brush;
            }

            var colorAnim = new ColorAnimation
            {
                From = brush.Color,
                To = animateColor,
                Duration = new Duration(TimeSpan.FromSeconds(duration / (2 * repeatTime))),
                AutoReverse = true,
                RepeatBehavior = new RepeatBehavior(repeatTime)
            };

            brush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnim);
        }

        //log error to be shown at end of process
        public static void AddResultItem(this List<ResultItem> errorList, Element element, string error)
        {
            // The element id is converted to an int. The category name passed to FormatCategory is
            // null when the element has no category.
            errorList.Add(new ResultItem
            {
                Id = ElementIdConverter.ToInt(element.Id),
                Category = AssemblyHelper.FormatCategory(element.Category?.Name),
                Name = element.Name,
                Result = error
            });
        }

        //log fatal error
        public static void ReportException(this Exception ex)
        {
            // Sends the exception to telemetry tagged with the executing assembly's version, then
            // resets the progress window so it does not stay open after the failure.
            var versionNum = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            App.Context.TelemetryClient.TrackException(ex, versionNum, true);

            var progressMonitor = AddinContext.GetProgressMonitor();
            progressMonitor.ResetWindow();
        }

    }
}
