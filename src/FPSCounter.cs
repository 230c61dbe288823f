/*
 * Shows frames per second in a label, colored by how high it is. A coroutine started on enable
 * samples the frame counter over each half-second window; OnDisable stops that same coroutine
 * instance.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    [SerializeField] private UILabel m_fpsCounter;

    float framesPerSec;
    float frequency = .5f;
    System.Collections.IEnumerator m_fpsRoutine;

    void OnEnable()
    {
        // Kept so OnDisable stops the exact enumerator that was started.
        m_fpsRoutine = FPS();
        StartCoroutine(m_fpsRoutine);
    }

    void OnDisable()
    {
        if (m_fpsRoutine != null)
        {
            StopCoroutine(m_fpsRoutine);
        }
    }

    System.Collections.IEnumerator FPS()
    {
        for (;;)
        {
            // Capture frame-per-second metrics every..."frequency"
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;

            yield return new WaitForSeconds(frequency);

            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // Display it
            framesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            FormatFPSCounter(framesPerSec);
        }
    }

    void FormatFPSCounter(float fps)
    {
        m_fpsCounter.text = fps.ToString();
        // Under 10 is red, 10 up to under 30 is yellow, 30 or more is green.
        if (fps < 10.0f)
        {
            m_fpsCounter.color = Color.red;
        }
        else if (fps >= 10.0f && fps < 30.0f)
        {
            m_fpsCounter.color = Color.yellow;
        }
        else
        {
            m_fpsCounter.color = Color.green;
        }
    }
}
