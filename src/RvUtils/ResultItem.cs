/*
 * Carries one result row as four settable properties with no logic of its own.
 */
namespace RvUtils.DataModels
{
    public class ResultItem
    {
        public int Id { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string Result { get; set; }
    }
}
