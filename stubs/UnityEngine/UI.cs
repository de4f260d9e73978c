// Stand-in for the Unity engine: UnityEngine.UI, imported by the scripts but not used by them.
namespace UnityEngine.UI
{
    internal class Placeholder { }
}
