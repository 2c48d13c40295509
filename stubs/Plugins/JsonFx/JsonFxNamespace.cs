// Stand-in for the JsonFx library (JsonFx.Json): HomeScreen imports the namespace but calls nothing in it, so only the namespace is kept.
namespace JsonFx.Json
{
	internal static class JsonFxNamespace
	{
	}
}
