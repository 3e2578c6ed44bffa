using System.IO;
using RevitHelpers;

namespace bg
{
    /// <summary>
    /// The add-in's texts: property names raised on change, request names, list placeholders, messages and ribbon data.
    /// </summary>
    public static class UiText
    {
        // ribbon and product
        public static string ProductName() => "RvRoomLink";
        public static string CompanyName() => "RvUtils";
        public static string HelpUrl() => "https://rvroomlink.example/help";
        public static string PanelName() => "Room Link";
        public static string FirstButtonName() => "RoomDataToElements";
        public static string FirstButtonText() => "Room Data\nto Elements";
        public static string FirstButtonToolTip() => "Copy room or space parameters onto the elements inside them.";
        public static string FirstButtonClass() => "RvRoomLink.EntryCommand";
        public static string FirstButtonImage() => ImagePath("RoomDataToElements16.png");
        public static string FirstButtonLargeImage() => ImagePath("RoomDataToElements32.png");
        public static string SecondButtonName() => "ElementDataToRooms";
        public static string SecondButtonText() => "Element Data\nto Rooms";
        public static string SecondButtonToolTip() => "Copy parameters of linked elements onto the rooms or spaces that hold them.";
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
        public static string BZ() => "ContainedElementsToRooms";
        public static string Bz() => "ExtendContainersToBounds";
        public static string bA() => "RoomDataToElements";

        // category list entries and names
        public static string TabTitle() => "<All Categories>";
        public static string RibbonTabName() => "<Current Selection>";
        public static string BJ() => "Room";
        public static string Bj() => "Space";
        public static string ba() => "Detail Items";
        public static string Bl() => "Sketch";
        public static string By() => "(Host) ";

        // list placeholders
        public static string Bu() => "<None>";
        public static string BU() => "<No Filters>";
        public static string Bx() => "<No Source Parameters>";
        public static string BY() => "<No Target Parameters>";
        public static string BL() => "<No Rooms or Spaces in Model>";

        // property names raised on change
        public static string Br() => "SelectedLink";
        public static string BS() => "SelectedPhase";
        public static string Bs() => "Links";
        public static string BT() => "Phases";
        public static string Bt() => "IncludePreviousPhases";
        public static string y() => "UseFilters";
        public static string Z() => "Filters";
        public static string z() => "SelectedFilter";
        public static string BV() => "TargetPhases";
        public static string Bv() => "SelectedTargetPhase";
        public static string x() => "SourceParams";
        public static string Y() => "SelectedSourceParam";
        public static string BW() => "TargetParams";
        public static string Bw() => "SelectedTargetParam";
        public static string ae() => "OverwriteVals";
        public static string BX() => "CombineVals";
        public static string bd() => "ContainerTypes";
        public static string bE() => "SelectedContainerTypeIndex";
        public static string be() => "ExpansionTypes";
        public static string bF() => "SelectedExpansionTypeIndex";

        // saved mapping files: the root, and element names to rename on load (none renamed so far)
        public static string BM() => "/DocData";
        public static string Bm() => BN();
        public static string Bn() => BO();
        public static string Bo() => BP();
        public static string Bp() => BQ();
        public static string Bq() => BR();
        public static string BN() => "LinkModel";
        public static string BO() => "ParamModel";
        public static string BP() => "OptionsModel";
        public static string BQ() => "LinkBridgeCollection";
        public static string BR() => "ParamBridgeCollection";
        public static string DefaultFileName() => "RoomLinkMapping.xml";
        public static string XmlFileFilter() => "XML files (*.xml)|*.xml";
        public static string LoadFailedCaption() => "Open Mapping";
        public static string LoadFailedMessage() => "The file is not a mapping saved by this tool.";

        // window checks
        public static string MissingBoundingInfoMessage() => "Each bounding row needs a model, a category and a phase.";
        public static string MissingLinkInfoMessage() => "Each link row needs a model and a phase.";
        public static string MissingTargetPhaseMessage() => "Each row needs a target phase.";
        public static string MissingTargetParamMessage() => "Each row with a source parameter needs a target parameter.";
        public static string InvalidToleranceMessage() => "The tolerance must be a number of millimetres.";
        public static string StartupNoticeKey() => "RvRoomLink2026StartupNotice";
        public static string bc() => "At least one row must remain.";
        public static string bD() => "Delete Row";

        // filters
        public static string aP() => "These filters are used by rows but are not in the document:";
        public static string aQ() => "Those rows run without their filter.";
        public static string aq() => "Missing Filters";

        // runs, progress and results
        public static string aU() => "Id";
        public static string BK() => ", ";
        public static string ar() => "Room Link";
        public static string aT() => "Processing elements...";
        public static string aw() => "Processing element ";
        public static string Bk() => "Locating element ";
        public static string aR() => "No link row has a loaded model and a phase.";
        public static string aS() => "No elements were found for the rows' categories and phases.";
        public static string @as() => "Copying room data to elements";
        public static string at() => "Room Data to Elements";
        public static string au() => "Write Room Data";
        public static string aV() => "Element count written to '";
        public static string av() => "'.";
        public static string aW() => "The element is no longer valid.";
        public static string aX() => "The room has no source parameter '";
        public static string aY() => "Not written: '";
        public static string ax() => "'.";
        public static string ay() => "Value written to '";
        public static string az() => "Could not write '";
        public static string aZ() => "'.";
        public static string BA() => "'.";
        public static string Ba() => "No room, space or element matched '";
        public static string BB() => "'; its value is unchanged.";
        public static string Bb() => "Missing parameter '";
        public static string BC() => "Read-only parameter '";
        public static string Bc() => "Kept the value of '";
        public static string BD() => "' (overwrite is off).";
        public static string Bd() => "No element row has a loaded model and a phase.";
        public static string BE() => "No rooms or spaces were found for the rows' types and phases.";
        public static string Be() => "Room Link";
        public static string BF() => "Copying element data to rooms";
        public static string Bf() => "Element Data to Rooms";
        public static string BG() => "Write Element Data";
        public static string Bg() => "Value written to '";
        public static string BH() => "Could not write '";
        public static string Bh() => "Extending rooms and spaces";
        public static string BI() => "Extend Rooms and Spaces";
        public static string Bi() => "Extended to the nearest bounding element.";

        private static string ImagePath(string fileName) => Path.Combine(StringHelpers.GetAssemblyDirectory(), "Resources", fileName);
    }
}
