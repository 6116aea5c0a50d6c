/*
 * Shows the text of the tapped SoundPlayer in a panel that opens and closes by tweening its X
 * scale. While the panel is open, a later tap stops the playing sound. SoundPlayer opens the
 * panel, and closes it through the overload that only acts for the player that opened it.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class Popin : MonoBehaviour
{
    private static Popin _instance = null;
    public static Popin instance
    {
        get
        {
            return _instance;
        }
    }

    private TextMeshProUGUI _text;

    public SoundPlayer lastPlayerPressed;

    [SerializeField]
    private bool isOpen;
    private int counter;

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        _instance = this;

        counter = 0;
    }

    void Start()
    {
		_text = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        Close(true);
    }

    void Update()
    {
        if (isOpen)
        {
            // Counts frames since opening, so a release within the first ten frames does nothing,
            // such as the release that finished the tap that opened the panel.
            counter += 1;
            if (Input.GetMouseButtonUp(0) && counter > 10 && GameManagerContexte.Instance.currentPlaying != null)
            {
                GameManagerContexte.Instance.currentPlaying.GetComponent<SoundPlayer>().Stop();
            }
        }
    }


    public void Open(SoundPlayer current)
    {
        // Kills any running scale tween and resets the counter before the new text is shown.
        Close(true);
        lastPlayerPressed = current;
        _text.text = current.musicText;
        transform.DOScaleX(1, 0.5f);
        isOpen = true;
    }

    public void Close(bool instant = false)
    {
        if (_text != null)
            _text.text = string.Empty;

        transform.DOKill();
        transform.DOScaleX(0, instant ? 0 : 0.5f);
        isOpen = false;
        counter = 0;
    }

    public void Close(SoundPlayer current, bool instant = false)
    {
        // Ignores a player other than the last one opened, so stopping an older player cannot hide
        // a newer player's text.
        if (current != lastPlayerPressed)
            return;

        _text.text = string.Empty;
        transform.DOKill();
        transform.DOScaleX(0, instant ? 0 : 0.5f);
        isOpen = false;
        counter = 0;

    }



}
