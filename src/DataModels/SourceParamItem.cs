/*
 * Serializable source-parameter description, where IsPlaceholder marks the entry chosen when no
 * element-count parameter is selected.
 */
using System;
using System.Reflection;

namespace RvRoomLink.DataModels;

[Serializable]
[Obfuscation(Exclude = true)]
public class SourceParamItem
{
	public int Type { get; set; }

	public string Name { get; set; }

	public bool IsDouble { get; set; }

	public bool IsPlaceholder { get; set; }

	public SourceParamItem()
	{
	}
}
