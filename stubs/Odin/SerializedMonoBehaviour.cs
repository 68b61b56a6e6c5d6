// Stand-in for Odin Inspector's SerializedMonoBehaviour (Sirenix.OdinInspector): a MonoBehaviour whose plain
// serialized objects (such as interface-typed arrays) the engine stand-in copies on Instantiate.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour { }
}
