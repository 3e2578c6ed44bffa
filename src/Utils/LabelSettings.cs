using System.Collections.Generic;
using System.Diagnostics;

namespace RevitHelpers;

internal class LabelSettings
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string _firstText = UiText.ContainedElementsRequest();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string _secondText = UiText.ExtendContainersRequest();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static string _thirdText = UiText.RoomDataRequest();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static List<int> _excludedIds = new List<int> { -2000035, -2000032, -2000038 };

	public static string FirstText
	{
		get => _firstText;
		set => _firstText = value;
	}

	public static string SecondText
	{
		get => _secondText;
		set => _secondText = value;
	}

	public static string ThirdText
	{
		get => _thirdText;
		set => _thirdText = value;
	}

	public static List<int> ExcludedIds
	{
		get => _excludedIds;
		set => _excludedIds = value;
	}
}
