/*
 * Registers a sound selection menu with UIManagerContexte, which sizes it to the canvas in its
 * Start. The menu's scroll content starts shifted left by its own width.
 */
using UnityEngine;


public class SoundSelectionMenu : MonoBehaviour
{
    public GameObject backGround;
    public GameObject scrollContent;

    [HideInInspector]
    public RectTransform backgrndRectComp;
    RectTransform scrollContentRTComp;

    void Awake()
    {
        // Every menu finds the same object by this name.
        backGround = GameObject.Find("BackgroundSoundSelection");
        backgrndRectComp = backGround.GetComponent<RectTransform>();
        scrollContentRTComp = scrollContent.GetComponent<RectTransform>();
    }

    // Use this for initialization
    void Start()
    {
        UIManagerContexte.Instance.soundSelector.Add(this.gameObject);
        scrollContentRTComp.localPosition = new Vector2(-scrollContentRTComp.sizeDelta.x, scrollContentRTComp.localPosition.y);

    }
}
