/*
 * Controls one ghost-mode player. Init registers it with the game and sound managers, loads its
 * clip and puts it in the muted, dimmed state. SwitchState toggles between full opacity at volume
 * 1 and 0.3 opacity at volume 0, and swaps the activation button sprite. Whenever remindersOn is
 * set, SwitchState stops the Reminder coroutine of every player in the level and clears that flag;
 * Init then sets the flag again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GhostInstrumentPlayer : MonoBehaviour
{
	[HideInInspector]
	public AudioSource 					audioSource;
	public AudioClip					playerClip;
    private RectTransform               m_imgRectComp;

    [SerializeField]
    public GameObject                   activationBtn;
    [HideInInspector]
    public List<Sprite>                 activationBtnSprites;
    private Image                       activationBtnImgComp;


    public Image                        maskImg;
    public List<Image>                  backgrounds;
    [HideInInspector]
    public bool                         isPlaying;

    public void     Init()
    {
		GameManagerTimbre.Instance.myInstumentPlayersList.Add(this.gameObject);
        SoundManagerTimbre.Instance.instrumentPlayersList.Add(this.gameObject);
		audioSource 				                              = GetComponent<AudioSource>();
		audioSource.clip 			                              = playerClip;
        isPlaying                                                 = false;

        m_imgRectComp                                             = maskImg.GetComponent<RectTransform>();
        activationBtnImgComp                                      = activationBtn.GetComponent<Image>();
        // Sprite 0 is the inactive look and sprite 1 the active one, so the list needs at least
        // two entries. GameManagerTimbre.PrepareGameMode2 assigns it.
        activationBtnImgComp.sprite                               = activationBtnSprites[0];
        SwitchState(false);

        // Restores remindersOn after SwitchState(false) has cleared it, so reminders stay enabled
        // after setup.
        if (GameManagerTimbre.Instance.currentLevelManager.remindersOn == false)
            GameManagerTimbre.Instance.currentLevelManager.remindersOn = true;
    }

    private void    Start()
    {
        // Started by name so SwitchState can stop it by the same name.
        StartCoroutine("Reminder");
    }

    public void     SwitchState(bool state)
    {
        if (GameManagerTimbre.Instance.currentLevelManager.remindersOn)
        {
            foreach (GhostInstrumentPlayer player in GameManagerTimbre.Instance.currentLevelManager.levelInstrumentPlayerM2)
            {
                player.StopCoroutine("Reminder");
            }
            GameManagerTimbre.Instance.currentLevelManager.remindersOn = false;
        }

        if (state)
        {
            foreach (Image img in backgrounds)
            {
                Color lBack = img.color;
                lBack.a = 1f;
                img.color = lBack;
            }
            Color lMask = maskImg.color;
            lMask.a = 1f;
            maskImg.color = lMask;
            audioSource.volume = 1f;
            isPlaying = true;
            activationBtnImgComp.sprite = activationBtnSprites[1];
            // MASK SOUNDS -> ACTIVER SON
        }
        else
        {
            foreach (Image img in backgrounds)
            {
                Color col = img.color;
                col.a = 0.3f;
                img.color = col;
            }
            Color lMask = maskImg.color;
            lMask.a = 0.3f;
            maskImg.color = lMask;
            audioSource.volume = 0f;
            activationBtnImgComp.sprite = activationBtnSprites[0];
            isPlaying = false;
            // MASK SOUNDS -> DESACTIVE SON
            m_imgRectComp.DOScaleX(0.7346231f, 2f);
            m_imgRectComp.DOScaleY(0.5453339f, 2f);
        }
    }


    /// <summary>
    /// Counts frames up to a random threshold in 0..199, then shakes the button for 1 s and draws a
    /// new threshold. Example: a draw of 120 shakes on the 120th frame, while a draw of 0 shakes on
    /// the first frame counted.
    /// </summary>
    private IEnumerator Reminder()
    {
        int lCounter = 0;
        int lRandNum = 0;
        bool lDrawNewWait = true;

        while (true)
        {
            lCounter++;
            if (lDrawNewWait)
            {
                lRandNum = Random.Range(0, 200);
                lDrawNewWait = false;
            }
            if (lCounter >= lRandNum)
            {
                activationBtn.GetComponent<RectTransform>().DOShakePosition(1f, 2f,10,90f , true, true);
                lDrawNewWait = true;
                lCounter = 0;
            }
            yield return null ;
        }
    }
}
