/*
 * Scrolls a row of grid-laid items one cell at a time with LeanTween, while a knob slides over a
 * matching row of indicator dots. Start counts the content's children as pages, takes both step
 * sizes from the two GridLayoutGroups and clones one dot per page. Arrow and dot requests add to a
 * shared pending-step counter. ScrollCoroutine fires one step whenever no tween runs, and the
 * content tween's completion callback clears isTweening and moves the counter one step toward
 * zero, so steps always run one after another.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MaskCaroussel : MonoBehaviour
{
    private float _scrollDistObject;
    [Header("MaskCarrousel")]
    [SerializeField]
    private Transform _contentTransform;
    /// <summary>
    /// Page count, equal to the content's child count; _currentScrollIndex runs from 1 to this
    /// value.
    /// </summary>
    private int _limitScrollIndex;
    private int _currentScrollIndex;
    [SerializeField] [Range(0.1f, 2f)]
    private float _tweenTime;
    private bool isTweening;
    [SerializeField]
    private GameObject _leftButton;
    [SerializeField]
    private GameObject _rightButton;
    /// <summary>
    /// Pending steps, positive forward and negative back; it starts at 1 because Start calls
    /// CallBackTween once, which brings it to 0.
    /// </summary>
    int timesToScroll = 1;

    IEnumerator myScrollCoroutine;

    #region - Carrousel indicator -
    [Header("Carrousel Indicator")]
    [SerializeField]
    private RectTransform _carousselIndicatorContainer;
    [SerializeField]
    private RectTransform _baseIndicatorButton;
    [SerializeField]
    private RectTransform _knobIndicator;
    IEnumerator myInitCarrouselIndicator;
    private float _knobScrollDist;
    IEnumerator InitIndicatorCoroutine()
    {
        // Clones one dot per page beyond the base one, named by page number, so a base named "1"
        // with 4 pages gives clones "2", "3" and "4", which ClickedCarrouselIndicator parses back.
        for (int buttonNum = 0; buttonNum < _limitScrollIndex - 1; buttonNum++)
        {
            GameObject myGo = Instantiate(_baseIndicatorButton.gameObject, _carousselIndicatorContainer.transform);
            myGo.name = (int.Parse(_baseIndicatorButton.name) + buttonNum + 1).ToString();
        }

        // Waits for the frame's end so the container's layout has sized its rect before its width
        // is read.
        yield return new WaitForEndOfFrame();
        // Puts the knob on the first dot: a 200 wide container with 40 wide dots gives -100 + 20 =
        // -80.
        float posKnobInit = _carousselIndicatorContainer.rect.width / 2 * -1 + _baseIndicatorButton.rect.width / 2;
        _knobIndicator.localPosition = new Vector2(posKnobInit, _knobIndicator.localPosition.y);
        yield return null;
    }
    #endregion
    #region - Menu Scroll -
    /// <summary>
    /// Scrolls the content and the indicator knob by one step in the given direction
    /// </summary>
    public void MoveContentInside(int pSign)
    {
        // The content moves opposite to the knob: pSign 1 moves the knob right and the content
        // left, to the next page.
        int signObject = pSign * -1;
        Vector2 posTweenKnob = GetNextPosTween(pSign, "Knob");
        Vector2 posTweenContainer = GetNextPosTween(signObject, "ButtonContainer");

        bool shouldMove = false;
        // Forward is refused on the last page and back on the first, and any call during a tween
        // does nothing, so the index stays within 1.._limitScrollIndex; a refusal at an end drops
        // the pending steps, so that it does not swallow the next request.
        if (!isTweening && signObject == -1 && _currentScrollIndex != _limitScrollIndex)
        {
            shouldMove = true;
            _currentScrollIndex++;
        }
        else if (!isTweening && signObject == 1 && _currentScrollIndex != 1)
        {
            shouldMove = true;
            _currentScrollIndex--;
        }
        else if (!isTweening)
            timesToScroll = 0;

        if (shouldMove)
        {
            isTweening = true;
            // Only the content tween has the completion callback, so both tweens share _tweenTime
            // to end together.
            LeanTween.moveLocal(_contentTransform.gameObject, posTweenContainer, _tweenTime).setOnComplete(CallBackTween).setEaseInOutExpo();
            LeanTween.moveLocal(_knobIndicator.gameObject, posTweenKnob, _tweenTime).setEaseOutExpo();

        }
    }
    IEnumerator ScrollCoroutine()
    {
        int lSign = (timesToScroll > 0 ? 1 : -1);

        // The loop ends only when CallBackTween has stepped the shared counter to zero.
        while (timesToScroll != 0)
        {
            if (!isTweening)
            {
                MoveContentInside(lSign);
            }
            yield return null;
        }
        yield return null;
    }
    public Vector2 GetNextPosTween(int pSign, string pObject)
    {
        float distTween = 0f;
        Vector2 resultPos = new Vector2();
        // Getting moving direction and setting up tweening data for given object
        if (pObject == "Knob")
        {
            resultPos = _knobIndicator.localPosition;
            distTween = _knobScrollDist;
        }
        else if (pObject == "ButtonContainer")
        {
            resultPos = _contentTransform.localPosition;
            distTween = _scrollDistObject;
        }

        resultPos.x += (pSign * distTween);

        return resultPos;
    }
    public void MoveContentEvent(int pInt)
    {
        // Adds to any steps still pending instead of replacing them; the new coroutine, which
        // replaces the running one, reads its direction from the summed count.
        timesToScroll += pInt;
        if (myScrollCoroutine != null) StopCoroutine(myScrollCoroutine);
        myScrollCoroutine = ScrollCoroutine();
        StartCoroutine(myScrollCoroutine);
    }
    public void CallBackTween()
    {
        _leftButton.SetActive(_currentScrollIndex != 1);
        _rightButton.SetActive(_currentScrollIndex != _limitScrollIndex);

        isTweening = false;
        timesToScroll += timesToScroll > 0 ? -1 : 1;
    }
    public void ClickedCarrouselIndicator()
    {
        // The dot's name is its page number, so the difference is the step count: dot "4" from
        // page 2 gives +2, and dot "1" from page 3 gives -2.
        int indexButtonScroll = int.Parse(EventSystem.current.currentSelectedGameObject.name) - _currentScrollIndex;
        MoveContentEvent(indexButtonScroll);
    }
    #region - Utils -
    public float GetDistanceTween(GridLayoutGroup pLayoutGroup)
    {
        return pLayoutGroup.cellSize.x + pLayoutGroup.spacing.x;
    }
    #endregion
    #region - Default U.F. -
    // Use this for initialization
    void Start()
    {
        _currentScrollIndex = 1;
        

        _scrollDistObject = GetDistanceTween(_contentTransform.gameObject.GetComponent<GridLayoutGroup>());

        foreach (Transform lChild in _contentTransform)
        { _limitScrollIndex++;  }

        // Run here to set the arrows for page 1 and to bring the counter from 1 to 0.
        CallBackTween();

        StartCoroutine(InitIndicatorCoroutine());
        _knobScrollDist = GetDistanceTween(_carousselIndicatorContainer.gameObject.GetComponent<GridLayoutGroup>());
    }
    #endregion
    #endregion
}
