// Stand-in for Cinemachine: a virtual camera records what it follows; the brain's active camera is the first live one.
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera { }

    public class CinemachineVirtualCamera : MonoBehaviour, ICinemachineCamera
    {
        public Transform Follow;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public ICinemachineCamera ActiveVirtualCamera =>
            FindObjectsOfType<CinemachineVirtualCamera>().FirstOrDefault(c => c.enabled);
    }
}
