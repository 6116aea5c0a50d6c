/*
 * A player waiting for its instrument: wiggles until the intro ends, plays its clip, shows the instrument's
 * backgrounds once paired, and tells GameManagerTimbre whether the dragged instrument is its own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InstrumentPlayer : MonoBehaviour
{
    public AudioSource              playerAudioSource;
    public GameObject               pairedInstrument;
    public GameObject               headPoint;
    public GameObject               attorney;
    public List<Image>              maskedBackground;
    [HideInInspector]
    public int                      wiggleTween;
    private List<Sprite>            sceneBackgrounds;

    // Remet les fonds de la scène avant chaque manche
    public void     Init()
    {
        if (sceneBackgrounds == null)
            sceneBackgrounds = maskedBackground.ConvertAll(img => img.sprite);
        for (int i = 0; i < maskedBackground.Count; i++)
            maskedBackground[i].sprite = sceneBackgrounds[i];
        wiggleTween = LeanTween.rotate(gameObject, new Vector3(0f, 0f, 5f), 0.5f).setLoopPingPong().id;
    }

    // Coupe tous les sons avant de jouer le sien
    public void     PlayClip()
    {
        foreach (GameObject gO in GameManagerTimbre.Instance.selectedInstruments)
            gO.GetComponent<Instrument>().instrumentAudioSource.Stop();
        foreach (GameObject gO in GameManagerTimbre.Instance.pairedInstruments)
            gO.GetComponent<Instrument>().instrumentAudioSource.Stop();

        foreach (GameObject gO in GameManagerTimbre.Instance.selectedPlayers)
            gO.GetComponent<InstrumentPlayer>().playerAudioSource.Stop();
        foreach (GameObject gO in GameManagerTimbre.Instance.pairedPlayers)
            gO.GetComponent<InstrumentPlayer>().playerAudioSource.Stop();

        playerAudioSource.Play();
    }

    public void     SetModeValidated(Instrument instrument)
    {
        for (int i = 0; i < maskedBackground.Count; i++)
            maskedBackground[i].sprite = instrument.SpriteSheet[i];
    }

    public void     MouseOverEnter()
    {
        if (GameManagerTimbre.Instance.isDragging && GameManagerTimbre.Instance.draggedObject == pairedInstrument)
            GameManagerTimbre.Instance.pairFound = true;
        else if (GameManagerTimbre.Instance.isDragging && GameManagerTimbre.Instance.draggedObject != pairedInstrument)
            GameManagerTimbre.Instance.pairFound = false;
    }

    public void     MouseOverExit()
    {
        GameManagerTimbre.Instance.pairFound = false;
    }
}
