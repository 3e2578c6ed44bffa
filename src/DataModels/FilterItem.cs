/*
 * Serializable filter entry; Id defaults to -1, and IsPlaceholder marks an inserted non-filter
 * entry.
 */
namespace RvRoomLink.DataModels
{
    [System.Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class FilterItem
    {
        public string Name { get; set; }
        public int Id { get; set; } = -1;
        public bool IsPlaceholder { get; set; } = false;

        public FilterItem()
        {
        }
    }
}
