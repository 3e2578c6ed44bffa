/*
 * Returns each fixed text the add-in shows or stores, one method per text: ribbon data for three
 * buttons, request names, list entries and placeholders, names used in saved mapping files, and
 * the messages of the windows and runs. The only computed values are image paths, built from the
 * assembly's folder on each call. Several messages are fragments that end in an open quote or
 * begin after one, so they read correctly only when joined around a name.
 */
using System.IO;
using RevitHelpers;

namespace RvRoomLink
{
    /// <summary>
    /// The add-in's texts: request names, list placeholders, messages and ribbon data.
    /// </summary>
    public static class UiText
    {
        // ribbon and product
        public static string ProductName() => "RvRoomLink";
        public static string CompanyName() => "RvUtils";
        public static string HelpUrl() => "https://rvroomlink.example/help";
        public static string PanelName() => "Room Link";
        public static string FirstButtonName() => "RoomDataToElements";
        /// <summary>
        /// The newline splits the button label over two lines; RevitHost prints it with a space
        /// instead.
        /// </summary>
        public static string FirstButtonText() => "Room Data\nto Elements";
        public static string FirstButtonToolTip() => "Copy room or space parameters onto the elements inside them.";
        /// <summary>
        /// Full type names: RevitHost creates a button's command with Assembly.CreateInstance on
        /// this text and casts the result to IExternalCommand, so the name must match a type in the
        /// add-in assembly exactly.
        /// </summary>
        public static string FirstButtonClass() => "RvRoomLink.EntryCommand";
        /// <summary>
        /// Each image path points into the Resources folder beside the add-in assembly; nothing
        /// here checks that the file exists.
        /// </summary>
        public static string FirstButtonImage() => ImagePath("RoomDataToElements16.png");
        public static string FirstButtonLargeImage() => ImagePath("RoomDataToElements32.png");
        public static string SecondButtonName() => "ElementDataToRooms";
        public static string SecondButtonText() => "Element Data\nto Rooms";
        public static string SecondButtonToolTip() => "Copy parameters of linked elements onto the rooms or spaces that hold them.";
        /// <summary>
        /// The second and third buttons' class names differ from their button names; the class text
        /// alone decides which type is created.
        /// </summary>
        public static string SecondButtonClass() => "RvRoomLink.GetContainedElementData";
        public static string SecondButtonImage() => ImagePath("ElementDataToRooms16.png");
        public static string SecondButtonLargeImage() => ImagePath("ElementDataToRooms32.png");
        public static string ThirdButtonName() => "ExtendRooms";
        public static string ThirdButtonText() => "Extend\nRooms";
        public static string ThirdButtonToolTip() => "Extend rooms or spaces up or down to the nearest floor, ceiling or roof.";
        public static string ThirdButtonClass() => "RvRoomLink.ExtendContainersToBounds";
        public static string ThirdButtonImage() => ImagePath("ExtendRooms16.png");
        public static string ThirdButtonLargeImage() => ImagePath("ExtendRooms32.png");
        public static string VersionMismatchTitle() => "Revit Version";
        public static string VersionMismatchMessage() => "This version of RvRoomLink runs in Revit 2026 only.";

        // request names raised by the windows' OK buttons
        public static string ContainedElementsRequest() => "ContainedElementsToRooms";
        public static string ExtendContainersRequest() => "ExtendContainersToBounds";
        /// <summary>
        /// The same text as FirstButtonName but a separate method, so changing one leaves the other
        /// as it is.
        /// </summary>
        public static string RoomDataRequest() => "RoomDataToElements";

        // category list entries and names
        public static string AllCategories() => "<All Categories>";
        public static string CurrentSelection() => "<Current Selection>";
        public static string RoomCategoryName() => "Room";
        public static string SpaceCategoryName() => "Space";
        public static string DetailItemsCategoryName() => "Detail Items";
        public static string SketchCategoryName() => "Sketch";
        /// <summary>
        /// The trailing space separates the prefix from what follows: '(Host) ' + 'Sample' reads
        /// '(Host) Sample'.
        /// </summary>
        public static string HostModelPrefix() => "(Host) ";

        // list placeholders
        public static string NonePlaceholder() => "<None>";
        /// <summary>
        /// ContainedElementsWindow recognises a placeholder source by its IsPlaceholder flag, not
        /// by comparing these texts.
        /// </summary>
        public static string NoFiltersPlaceholder() => "<No Filters>";
        public static string NoSourceParamsPlaceholder() => "<No Source Parameters>";
        public static string NoTargetParamsPlaceholder() => "<No Target Parameters>";
        public static string NoContainersPlaceholder() => "<No Rooms or Spaces in Model>";

        // saved mapping files: the root, and element names to rename on load (none renamed so far)
        public static string DocDataRootPath() => "/DocData";
        /// <summary>
        /// Each Old name returns the current one, so old and new element names are read alike;
        /// renaming a current name later also changes its Old twin, unless the Old method is given
        /// its own literal.
        /// </summary>
        public static string OldLinkModelName() => LinkModelName();
        public static string OldParamModelName() => ParamModelName();
        public static string OldOptionsModelName() => OptionsModelName();
        public static string OldLinkBridgeCollectionName() => LinkBridgeCollectionName();
        public static string OldParamBridgeCollectionName() => ParamBridgeCollectionName();
        public static string LinkModelName() => "LinkModel";
        public static string ParamModelName() => "ParamModel";
        public static string OptionsModelName() => "OptionsModel";
        public static string LinkBridgeCollectionName() => "LinkBridgeCollection";
        public static string ParamBridgeCollectionName() => "ParamBridgeCollection";
        public static string DefaultFileName() => "RoomLinkMapping.xml";
        /// <summary>
        /// File dialog filter format: the part before '|' is shown to the user, the part after it
        /// is the file pattern.
        /// </summary>
        public static string XmlFileFilter() => "XML files (*.xml)|*.xml";
        public static string LoadFailedCaption() => "Open Mapping";
        /// <summary>
        /// ContainedElementsWindow shows this when DocData.Load returns null for the chosen file.
        /// </summary>
        public static string LoadFailedMessage() => "The file is not a mapping saved by this tool.";

        // window checks
        public static string MissingBoundingInfoMessage() => "Each bounding row needs a model, a category and a phase.";
        public static string MissingLinkInfoMessage() => "Each link row needs a model and a phase.";
        /// <summary>
        /// Shown for a container row without a target phase; this check comes before the target
        /// parameter check.
        /// </summary>
        public static string MissingTargetPhaseMessage() => "Each row needs a target phase.";
        /// <summary>
        /// A row whose source is a placeholder needs no target parameter.
        /// </summary>
        public static string MissingTargetParamMessage() => "Each row with a source parameter needs a target parameter.";
        /// <summary>
        /// Shown when the tolerance text does not parse as a number.
        /// </summary>
        public static string InvalidToleranceMessage() => "The tolerance must be a number of millimetres.";
        /// <summary>
        /// Used as a file name in the data folder: the notice counts as confirmed while that file
        /// exists, so a new key shows the notice again to every user.
        /// </summary>
        public static string StartupNoticeKey() => "RvRoomLink2026StartupNotice";
        public static string LastRowMessage() => "At least one row must remain.";
        public static string DeleteRowCaption() => "Delete Row";

        // filters
        public static string MissingFiltersMessage() => "These filters are used by rows but are not in the document:";
        public static string MissingFiltersNote() => "Those rows run without their filter.";
        public static string MissingFiltersCaption() => "Missing Filters";

        // runs, progress and results
        public static string ResultSortProperty() => "Id";
        /// <summary>
        /// Two values joined with it read 'A, B'.
        /// </summary>
        public static string CombinedValueSeparator() => ", ";
        public static string WarningCaption() => "Room Link";
        public static string ProcessingStatus() => "Processing elements...";
        /// <summary>
        /// The trailing space leaves room for what follows, as in 'Processing element 12'.
        /// </summary>
        public static string ProcessingElement() => "Processing element ";
        public static string LocatingElement() => "Locating element ";
        public static string NoLinkRowMessage() => "No link row has a loaded model and a phase.";
        public static string NoElementsMessage() => "No elements were found for the rows' categories and phases.";
        public static string RoomDataProgressTitle() => "Copying room data to elements";
        public static string RoomDataTransactionGroup() => "Room Data to Elements";
        public static string RoomDataTransaction() => "Write Room Data";
        /// <summary>
        /// A fragment: ElementCountWritten() + 'Count' + QuoteEnd() reads: Element count written to
        /// 'Count'.
        /// </summary>
        public static string ElementCountWritten() => "Element count written to '";
        public static string QuoteEnd() => "'.";
        public static string ElementNotValid() => "The element is no longer valid.";
        public static string MissingRoomSourceParam() => "The room has no source parameter '";
        public static string NotWritten() => "Not written: '";
        public static string ValueWritten() => "Value written to '";
        public static string CouldNotWrite() => "Could not write '";
        public static string NoContainerMatched() => "No room, space or element matched '";
        /// <summary>
        /// Begins with the quote that closes a name: NoContainerMatched() + 'Comments' +
        /// ValueUnchanged() reads: No room, space or element matched 'Comments'; its value is
        /// unchanged.
        /// </summary>
        public static string ValueUnchanged() => "'; its value is unchanged.";
        public static string MissingParameter() => "Missing parameter '";
        public static string ReadOnlyParameter() => "Read-only parameter '";
        public static string KeptValue() => "Kept the value of '";
        /// <summary>
        /// Closes KeptValue: Kept the value of 'Comments' (overwrite is off).
        /// </summary>
        public static string OverwriteOff() => "' (overwrite is off).";
        public static string NoElementRowMessage() => "No element row has a loaded model and a phase.";
        public static string NoContainersMessage() => "No rooms or spaces were found for the rows' types and phases.";
        public static string ElementDataProgressTitle() => "Copying element data to rooms";
        public static string ElementDataTransactionGroup() => "Element Data to Rooms";
        public static string ElementDataTransaction() => "Write Element Data";
        public static string ExtendProgressTitle() => "Extending rooms and spaces";
        public static string ExtendTransaction() => "Extend Rooms and Spaces";
        public static string ExtendedResult() => "Extended to the nearest bounding element.";

        private static string ImagePath(string fileName) => Path.Combine(StringHelpers.GetAssemblyDirectory(), "Resources", fileName);
    }
}
