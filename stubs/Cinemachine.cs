// Stand-in for Cinemachine: the brain, virtual cameras with their priority and lens, and the
// camera noise. Nothing is rendered: the highest priority marks the live camera.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour
    {
    }

    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority = 10;
        public LensSettings m_Lens;

        public T GetCinemachineComponent<T>() where T : CinemachineBasicMultiChannelPerlin => GetComponent<T>();
    }

    public class CinemachineBasicMultiChannelPerlin : MonoBehaviour
    {
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;
    }
}
