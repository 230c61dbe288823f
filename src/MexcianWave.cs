/*
 * Drives a crowd wave through two shader properties. TurnOnWave sets the on flag, resets elapsed
 * time and starts a coroutine that feeds elapsed fixed time to the shader every frame. Once the
 * duration has passed, TurnOffWave clears the flag and stops the coroutine.
 */
using UnityEngine;
using System.Collections;

public class MexcianWave : MonoBehaviour
{
    [SerializeField]
    private Material m_crowdMaterial;
    [SerializeField]
    private float m_duration;
    
    private float m_waveStartTime;
    
    /// <summary>
    /// The coroutine is started by its string name, which is what lets StopCoroutine("WaveUpdate")
    /// find it.
    /// </summary>
    private IEnumerator WaveUpdate()
    {
        while (true)
        {
            if(Time.fixedTime - m_waveStartTime > m_duration)
            {
                TurnOffWave();
            }
            
            m_crowdMaterial.SetFloat("_TimeElapsed", Time.fixedTime - m_waveStartTime);
            yield return null;
        }
        
    }
    
    public void TurnOffWave()
    {
        m_crowdMaterial.SetFloat("_isWaveOn", 0.0f);
        StopCoroutine("WaveUpdate");
    }
    
    public void TurnOnWave(float duration = 4.0f)
    {
        // If the material is already flagged on, the call returns without restarting the wave or
        // changing its duration.
        if(m_crowdMaterial.GetFloat("_isWaveOn") == 1.0f) {
            return;
        }
        
        m_crowdMaterial.SetFloat("_isWaveOn", 1.0f);
        m_crowdMaterial.SetFloat("_TimeElapsed", 0.0f);
        
        m_waveStartTime = Time.fixedTime;
        m_duration = duration;
        StartCoroutine("WaveUpdate");
    }
}
