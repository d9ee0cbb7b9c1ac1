// Stand-in for Mono.Xml (SecurityParser; WinPlayerInfo.cs only has `using Mono.Xml;`); no type of it is used.
namespace Mono.Xml
{
	internal static class Placeholder { }
}
