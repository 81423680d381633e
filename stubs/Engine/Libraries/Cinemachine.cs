// Stand-in for Cinemachine's virtual camera and orbital transposer: not the library. Values are kept;
// nothing is rendered.
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public struct AxisState
    {
        public float Value;
        public float m_MaxSpeed;
    }

    public class CinemachineComponentBase : MonoBehaviour
    {
    }

    public class CinemachineOrbitalTransposer : CinemachineComponentBase
    {
        public AxisState m_XAxis;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens;
        public Transform Follow;
        public Transform LookAt;
        public int Priority;

        /// <summary>
        /// The pipeline's components are those on the camera's own object.
        /// </summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            return GetComponent<T>();
        }
    }
}
