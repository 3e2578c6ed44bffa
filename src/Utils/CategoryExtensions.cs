/*
 * Tests whether a Revit category can take bound parameters. It must be a visible top-level model
 * category that allows them, and it must not be a tag category or on the excluded list.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitHelpers;

public static class CategoryExtensions
{
	/// <summary>
	/// Entries are compared with the category Name, not its id.
	/// </summary>
	private static List<string> EXCLUDED_CATEGORIES = new List<string> { UiText.DetailItemsCategoryName() };

	public static bool IsBindableCategory(this Category c)
	{
		if (c.IsTagCategory)
		{
			return false;
		}
		if (c.Parent != null)
		{
			return false;
		}
		if (!c.AllowsBoundParameters)
		{
			return false;
		}
		if (EXCLUDED_CATEGORIES.Contains(c.Name))
		{
			return false;
		}
		if (c.CategoryType != CategoryType.Model)
		{
			return false;
		}
		if (!c.IsVisibleInUI)
		{
			return false;
		}
		return true;
	}
}
