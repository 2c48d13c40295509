// Stand-in for the A* Pathfinding Project's bundled JsonFx JsonOptIn: marks a graph whose settings are saved member by member.
using System;

namespace Pathfinding.Serialization.JsonFx
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
	public class JsonOptInAttribute : Attribute
	{
	}
}
