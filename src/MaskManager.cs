/*
 * Opens one of the menu masks through a scene-wide instance. Start first stretches every mask to
 * the canvas height. DeployMask then grows the chosen mask to the full canvas while sliding it and
 * its backgrounds into place, records the choice and loads the "Contexte" scene through
 * GameManager. UIManager reads isAnimate, set on deploy, to block opening panels.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MaskManager : MonoBehaviour
{
    #region Instancing
    private static MaskManager instance = null;

    public static MaskManager Instance
    {
        get { return instance; }
    }
    #endregion

    #region Variables
    public List<GameObject> myMasks;
    private Animator _animatorComponent;
    public bool isAnimate;
    #endregion

    #region BaseMethods
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        _animatorComponent = GetComponent<Animator>();
    }

    void Start()
    {
        foreach (GameObject mask in myMasks)
        {
            RectTransform maskRect = mask.GetComponent<RectTransform>();
            Vector2 fullHeightSize = new Vector2(maskRect.sizeDelta.x, UIManager.Instance.GetCanvasHeight());
            // A zero duration applies the full height at once.
            maskRect.DOSizeDelta(fullHeightSize, 0f, true);
        }
    }
    #endregion

    #region CustomMethods
    public void DeployMask(int maskNum)
    {
        isAnimate = true;
        // maskNum counts from 1, so 1 selects myMasks[0].
        int maskIndex = maskNum - 1;
        Transform maskTransform = myMasks[maskIndex].transform;
        RectTransform maskRect = myMasks[maskIndex].GetComponent<RectTransform>();
        Image maskImg = myMasks[maskIndex].GetComponent<Image>();
        List<GameObject> maskBackgrounds = myMasks[maskIndex].GetComponent<Mask>().backgrounds;

        myMasks[maskIndex].GetComponent<Mask>().Animate();
        // Moves the mask last among its siblings so it draws over the others while it expands.
        maskTransform.SetAsLastSibling();

        foreach (GameObject background in maskBackgrounds)
        {
            RectTransform backgroundRect = background.GetComponent<RectTransform>();
            backgroundRect.DOLocalMoveX(0f, 2f, true);
        }

        if (!GameManager.Instance.debugMode)
        {
            GlobalDatas.Instance.loadedContext = maskIndex;
        }

        maskRect.DOSizeDelta(UIManager.Instance.GetCanvasSize(), 2f, false);
        maskRect.DOLocalMoveX(0f, 2f, true).OnComplete(() =>
        {
            maskImg.sprite = null;
            AnimComplete();
        });
    }

    public void AnimComplete()
    {
        // The flag is set before SceneLoader saves the "Main" keys, so the first-visit flag
        // reaches PlayerPrefs with this scene change.
        if (!GameManager.Instance.debugMode && GlobalDatas.Instance.firstTimeInApp == 0)
        {
            GlobalDatas.Instance.firstTimeInApp = 1;
        }
        GameManager.Instance.SceneLoader("Contexte");
    }
    #endregion
}
