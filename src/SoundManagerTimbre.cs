/*
 * Plays, pauses and stops together the AudioSources of the ghost players listed by GhostInstrumentPlayer.Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManagerTimbre : MonoBehaviour
{
    private static SoundManagerTimbre  instance = null;
    public static SoundManagerTimbre   Instance
    {
        get { return instance; }
    }

    public List<GameObject>            instrumentPlayersList = new List<GameObject>();

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Object.Destroy(gameObject);
            return;
        }
        instance = this;
    }

    // Relance tous les players en boucle, là où ils étaient en pause
    public void     ResumeMusic()
    {
        foreach (GameObject player in instrumentPlayersList)
        {
            AudioSource lSource = player.GetComponent<AudioSource>();
            lSource.loop = true;
            lSource.Play();
        }
    }

    public void     PauseMusic()
    {
        foreach (GameObject player in instrumentPlayersList)
            player.GetComponent<AudioSource>().Pause();
    }

    public void     Clear()
    {
        foreach (GameObject player in instrumentPlayersList)
            player.GetComponent<AudioSource>().Stop();
        instrumentPlayersList.Clear();
    }
}
