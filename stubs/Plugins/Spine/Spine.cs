// Stand-in for the Spine runtime's namespace (WinStore.cs only has `using Spine;`); no Spine type is used.
namespace Spine
{
	internal static class Placeholder { }
}
