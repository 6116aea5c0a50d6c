/*
 * Pauses or resumes music through the SoundManagerTimbre singleton, one public method each.
 */
using UnityEngine;

public class HandlerBehaviour : MonoBehaviour
{
    public void Pause()
    {
        SoundManagerTimbre.Instance.PauseMusic();
    }

    public void Play()
    {
        SoundManagerTimbre.Instance.ResumeMusic();
    }
}
