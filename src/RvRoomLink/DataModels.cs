/*
 * Declares three enums: a container kind (room or space), a vertical expansion direction, and a
 * three-valued mode.
 */
namespace RvRoomLink.DataModels
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum ContainerType { Room, Space }

    [System.Reflection.Obfuscation(Exclude = true)]
    public enum ExpandDirection { Up, Down, UpAndDown }
}

namespace RevitLinkModels
{
    public enum ModeKind { First, Second, Third }
}
