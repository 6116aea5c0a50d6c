/*
 * Makes a UI button play its clip. Tapping it swaps the sprite, opens the Popin with musicText and
 * moves the shared selector onto the button; tapping it again, or tapping another player, stops
 * it. Players register in ContextPageManager._soundPlayers, which is used to pause every player's
 * random shake while one plays and to restart them all afterwards.
 * GameManagerContexte.currentPlaying holds the single playing player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SoundPlayer : MonoBehaviour
{
    [SerializeField]
    private Sprite m_playingSprite;
    [SerializeField]
    private AudioClip m_soundPlayerClip;

    private AudioSource m_audioSourceComp;
    private Image m_imageComp;

    private Sprite m_idleSprite;

    public string musicText;

    Button m_buttonComp;
    private RectTransform _rTransformComp;

    void Awake()
    {
        // Needs ContextPageManager.Instance to be set already, so that manager must wake first.
        ContextPageManager.Instance._soundPlayers.Add(this);
        m_audioSourceComp = GetComponent<AudioSource>();
        m_imageComp = GetComponent<Image>();
        m_idleSprite = m_imageComp.sprite;
        m_buttonComp = GetComponent<Button>();
        _rTransformComp = GetComponent<RectTransform>();
    }

    // Use this for initialization
    void Start()
    {
        m_buttonComp.onClick.AddListener(OnClick);
        m_audioSourceComp.clip = m_soundPlayerClip;
        // Started by name so StopCoroutine("Reminder") can stop it.
        StartCoroutine("Reminder");
    }

    /// <summary>
    /// Polls once per frame and calls the callback once the source stops, which resets the button
    /// when the clip ends by itself.
    /// </summary>
    IEnumerator SoundTester(UnityEngine.Events.UnityAction callback)
    {
        while (true)
        {
            if (m_audioSourceComp.isPlaying == false)
            {
                callback();
                yield break;
            }

            yield return null;
        }
    }

    IEnumerator Reminder()
    {
        int lCounter = 0;
        int lRandNum = 0;

        bool lDrawNewWait = true;

        while (true)
        {
            lCounter++;
            if (lDrawNewWait)
            {
                // Draws a wait of 0 to 499 frames. For example, 120 gives a 1-second shake of
                // strength 10 after 120 frames, and then a new wait is drawn.
                lRandNum = Random.Range(0, 500);
                lDrawNewWait = false;
            }

            if (lCounter >= lRandNum)
            {
                _rTransformComp.DOShakePosition(1, 10);
                lDrawNewWait = true;
                lCounter = 0;
            }


            yield return null;
        }
    }

    public void OnClick()
    {
        GameObject genericSelector = ContextPageManager.Instance.selector;

        ContextPageManager.Instance.Desactivate();

        if (GameManagerContexte.Instance.currentPlaying == this)
        {
            Stop();
            return;
        }

        // Opening comes before stopping the previous player, so that player's SetDefaultState
        // finds lastPlayerPressed changed and leaves the popup open.
        Popin.instance.Open(this);
        if (GameManagerContexte.Instance.currentPlaying != null)
            GameManagerContexte.Instance.currentPlaying.Stop();

        GameManagerContexte.Instance.currentPlaying = this;

        m_audioSourceComp.Play();
        m_imageComp.sprite = m_playingSprite;

        StartCoroutine(SoundTester(Stop));

        foreach (SoundPlayer item in ContextPageManager.Instance._soundPlayers)
        {
            item.StopCoroutine("Reminder");
        }

        genericSelector.SetActive(true);
        genericSelector.transform.SetParent(this.transform.parent);
        genericSelector.transform.position = transform.position;
    }

    public void Stop()
    {
        m_audioSourceComp.Stop();

        // Also ends SoundTester, so its callback does not reset the button a second time;
        // SetDefaultState then restarts every Reminder.
        StopAllCoroutines();

        SetDefaultState();

        GameManagerContexte.Instance.currentPlaying = null;
    }

    void SetDefaultState()
    {
        m_imageComp.sprite = m_idleSprite;

        Popin.instance.Close(this);

        foreach (SoundPlayer item in ContextPageManager.Instance._soundPlayers)
        {
            item.StartCoroutine("Reminder");
        }
        ContextPageManager.Instance.selector.SetActive(false);
    }
}
