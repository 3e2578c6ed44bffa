/*
 * Serializable record pairing a phase's integer id with its name.
 */
using System;
using System.Reflection;

namespace RvRoomLink.DataModels;

[Serializable]
[Obfuscation(Exclude = true)]
public class PhaseItem
{
	public int IdInt { get; set; }

	public string Name { get; set; }

	public PhaseItem()
	{
	}
}
