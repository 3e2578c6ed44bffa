/*
 * Treats two Revit categories as equal when their Ids match, and hashes the integer form of that
 * Id.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitHelpers;

public class CategoryEqualityComparer : IEqualityComparer<Category>
{
	public bool Equals(Category x, Category y)
	{
		// Null on either side, even on both, counts as unequal.
		if (x == null || y == null)
		{
			return false;
		}
		return x.Id.Equals(y.Id);
	}

	public int GetHashCode(Category obj)
	{
		return ElementIdConverter.ToInt(obj.Id);
	}
}
