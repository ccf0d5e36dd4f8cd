/*
 * Gives a shaking speed effect by raising this virtual camera's priority and sets the shake
 * strength. StopSpeedNoise hands control back by lowering the priority.
 */
using UnityEngine;
using Cinemachine;

public class CameraController : MonoBehaviour
{
    private CinemachineVirtualCamera vcam;
    private CinemachineBasicMultiChannelPerlin noise;

    // Start is called before the first frame update
    void Start()
    {
        vcam = GetComponent<CinemachineVirtualCamera>();
        if (vcam != null && vcam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>() != null)
        {
            noise = vcam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        }
    }

    public void StartSpeedNoise(float amplitude)
    {
        // 11 beats cameras at Cinemachine's default of 10, and StopSpeedNoise drops it to 9.
        vcam.Priority = 11;
        // Halves the request, so 4 gives a gain of 2.
        noise.m_AmplitudeGain = amplitude / 2f;
    }

    public void StopSpeedNoise()
    {
        vcam.Priority = 9;
    }
}
