/*
 * Serializable target-parameter description holding its name, an integer Type, a double flag and a
 * placeholder flag.
 */
using System;
using System.Reflection;

namespace RvRoomLink.DataModels;

[Serializable]
[Obfuscation(Exclude = true)]
public class TargetParamItem
{
	public string Name { get; set; }

	public int Type { get; set; }

	public bool IsDouble { get; set; }

	public bool IsPlaceholder { get; set; }

	public TargetParamItem()
	{
	}
}
