namespace RvRoomLink.ViewModels
{
    // the options' defaults
    public static class WpfData
    {
        // millimetres; CreateOptionSettings turns it into the nudge offset
        public static string GuessTolerance = "100";

        // written to the target parameter of elements in no room or space
        public static string DefaultVal = "";
    }
}
