/*
 * Plays a named clip through GameAudioManager after a delay, once or repeatedly, using Unity's
 * Invoke scheduling; disabling or destroying the object cancels pending plays.
 */
using UnityEngine;

public class LoopSound : MonoBehaviour
{
    string ClipName;

    public void PlaySound(string clipName, bool loop, float period, float delay)
    {
        // A zero period falls back to a single play.
        if(period == 0f)
        {
            loop = false;
        }

        ClipName = clipName;
        // Clears earlier schedules so a new call replaces them instead of stacking repeats.
        CancelInvoke();
        if (loop)
        {
            InvokeRepeating("OnSound", delay, period);
        }
        else
        {
            Invoke("OnSound", delay);
        }
    }

    public void StopSound()
    {
        CancelInvoke("OnSound");
    }

    void OnSound()
    {
        GameAudioManager.PlayMultiSound(ClipName);
    }

    void OnDestroy()
    {
        StopSound();
    }

    void OnDisable()
    {
        StopSound();
    }
}
