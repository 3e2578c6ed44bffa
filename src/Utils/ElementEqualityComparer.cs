/*
 * Equal elements share an Id and a document PathName, so the same id in different files counts as
 * different.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitHelpers;

public class ElementEqualityComparer : IEqualityComparer<Element>
{
	public bool Equals(Element x, Element y)
	{
		if (x.Id == y.Id)
		{
			return x.Document.PathName == y.Document.PathName;
		}
		return false;
	}

	/// <summary>
	/// Every element hashes to 0, which leaves all matching to Equals.
	/// </summary>
	public int GetHashCode(Element obj)
	{
		return 0;
	}
}
