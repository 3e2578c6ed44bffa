/*
 * Serializable category entry pairing an integer id with a display name.
 */
namespace RvRoomLink.DataModels
{
    [System.Serializable]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class CatItem
    {
        public int IdInt { get; set; }
        public string Name { get; set; }

        public CatItem()
        {
        }
    }
}
