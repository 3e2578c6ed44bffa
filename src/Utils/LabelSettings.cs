/*
 * Static, process-wide settings: three request texts read once from UiText, and the category ids
 * for roofs, floors and ceilings, each replaceable through its setter.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.Revit.DB;

namespace RevitHelpers;

internal class LabelSettings
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string _containedElementsRequest = UiText.ContainedElementsRequest();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string _extendContainersRequest = UiText.ExtendContainersRequest();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string _roomDataRequest = UiText.RoomDataRequest();

	/// <summary>
	/// Stored as BuiltInCategory values cast to int, so they compare with integer category ids.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static List<int> _boundingCategoryIds = new List<int> { (int)BuiltInCategory.OST_Roofs, (int)BuiltInCategory.OST_Floors, (int)BuiltInCategory.OST_Ceilings };

	public static string ContainedElementsRequest
	{
		get => _containedElementsRequest;
		set => _containedElementsRequest = value;
	}

	public static string ExtendContainersRequest
	{
		get => _extendContainersRequest;
		set => _extendContainersRequest = value;
	}

	public static string RoomDataRequest
	{
		get => _roomDataRequest;
		set => _roomDataRequest = value;
	}

	/// <summary>
	/// The getter hands out the shared list itself, so adding to it changes what every reader sees,
	/// and the setter swaps the list for all callers.
	/// </summary>
	public static List<int> BoundingCategoryIds
	{
		get => _boundingCategoryIds;
		set => _boundingCategoryIds = value;
	}
}
