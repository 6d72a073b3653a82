// Stand-in for the Unity engine (UnityEngine): the base object type.
namespace UnityEngine
{
    public class Object
    {
    }
}
