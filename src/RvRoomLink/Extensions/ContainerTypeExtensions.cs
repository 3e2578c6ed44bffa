/*
 * Maps a container type to a category item: rooms get the Rooms built-in category and spaces the
 * MEP Spaces category, each with its display name and the category id converted to an int.
 */
using Autodesk.Revit.DB;
using RevitHelpers;
using RvRoomLink.DataModels;

namespace DataFactory;

public static class ContainerTypeExtensions
{
    extension(ContainerType containerType)
    {
        public CatItem GetCategoryItem()
        {
            if (containerType == ContainerType.Room)
            {
                return new CatItem
                {
                    Name = UiText.RoomCategoryName(),
                    IdInt = ElementIdConverter.ToInt(new ElementId(BuiltInCategory.OST_Rooms))
                };
            }
            if (containerType == ContainerType.Space)
            {
                return new CatItem
                {
                    Name = UiText.SpaceCategoryName(),
                    IdInt = ElementIdConverter.ToInt(new ElementId(BuiltInCategory.OST_MEPSpaces))
                };
            }
            // Any other container type yields no item, so callers must handle null.
            return null;
        }
    }
}
