// Stand-in for the Unity engine: ScriptableObject, a data object that is not a component; its
// serialized fields are what the scene or the host sets.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
