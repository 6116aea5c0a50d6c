/*
 * Shows one lyric line at a time from listLineObject, timed against the song stopwatch, with a
 * coloured copy of the text revealed over the plain one by two resized masks. CoreCoroutine waits
 * until the line's start minus the preview time and sets the text. After a frame it sizes the
 * masks, then either runs a preview fill tween whose completion starts ColoringTextCoroutine or
 * starts that coroutine directly. When coloring ends it advances currentLineIndex and starts a new
 * CoreCoroutine, so the lines chain until none is left. InitTextSubtitle and SetTextIdle only
 * prepare an unstarted CoreCoroutine, and PlayPauseCoroutines starts, pauses or resumes the stored
 * coroutines and tween.
 */
using Assets.Scripts.Karaoke;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TextSubtitle : MonoBehaviour
{
    #region - Vars -
    [Header("Rect Transforms")]
    [SerializeField]
    private RectTransform maskContainerRT;
    [SerializeField]
    private RectTransform coloredMask;
    [SerializeField]
    private RectTransform normalMask;
    private RectTransform coloredTextRT;

    [Header("Texts")]
    [SerializeField]
    private TextMeshProUGUI coloredText;
    [SerializeField]
    private TextMeshProUGUI normalText;

    IEnumerator myColoringTextCoroutine;
    [SerializeField][Range (0 , 1)]
    private float percentage;

    /// <summary>
    /// Mask height, read once in Start from the container and reused for every resize.
    /// </summary>
    private float constHeight;

    [SerializeField][Header("Background Teleprompter")]
    private RectTransform backgroundRectTransform;
    [SerializeField][Range(100 , 200)]
    private int offsetBackground;

    public long elapsedTime { get { return AudioManager.Instance.songStopWatch.ElapsedMilliseconds; } }
    private int currentLineIndex;

    public List<LineObject> listLineObject = new List<LineObject>();
    /// <summary>
    /// Null once the index passes the end of the list, which CoreCoroutine treats as the end of the
    /// lyrics.
    /// </summary>
    private LineObject currentLineObject { get { return currentLineIndex < listLineObject.Count ? listLineObject[currentLineIndex] : null; } }

    IEnumerator myCoreCoroutine;

    public bool isDisplayed;

    [Header("Mic Progression")]
    [SerializeField]
    private Image previewUpperImage;
    [SerializeField]
    private RectTransform progressPreviewContainer;
    private Tweener tweenPreviewProgress;
    [SerializeField]
    private Color progressingColor;
    #endregion
    #region - Default U.F -
    public void Start()
    {
        coloredTextRT = coloredText.gameObject.GetComponent<RectTransform>();
        constHeight = maskContainerRT.rect.height;
        progressPreviewContainer.gameObject.SetActive(false);

        isDisplayed = false;
    }
    #endregion
    #region - Text Managing -
    public void DEBUG(string pMsg)
    {
        // Only the object named "TextSubtitle_0" prints, so one instance logs.
        if (name == "TextSubtitle_0")
            print(pMsg);
    }

    IEnumerator CoreCoroutine()
    {
        while(true)
        {
            if (currentLineObject == null)
            {
                SetTextIdle();
                yield break;
            }

            // With a 2000 ms preview, a line starting at 5000 ms gives 3000, so its text appears
            // at 3000 ms and the preview fills for 2 s, ending as the line starts.
            float timeToDisplay = currentLineObject.StartMilli - KaraokePlayer.Instance.previewTime;

            // A line starting sooner than the preview length, say at 1500 ms, gives -500 and is
            // shown and colored at once, without a preview and without waiting for the stopwatch.
            if (timeToDisplay < 0)
            {
                SetTexts();
                // Lets a frame pass after the text change so that the width read in
                // SetRectTransforms can follow the new line.
                yield return new WaitForEndOfFrame();
                SetRectTransforms();
                SetPreview(false);

                yield break;
            }
            else if (elapsedTime >= timeToDisplay)
            {
                if (timeToDisplay >= 0)
                {
                    SetTexts();
                    yield return new WaitForEndOfFrame();
                    SetRectTransforms();
                    SetPreview(true);

                    yield break;
                }
            }

            yield return null;
        }
    }
    /// <summary>
    /// Sets the texts of the current line, returns false when there is no line left
    /// </summary>
    public bool SetTexts()
    {
        if (currentLineObject != null)
        {
            coloredText.text = currentLineObject.TextLine.ToUpper();
            normalText.text = currentLineObject.TextLine.ToUpper();
            return true;
        }
        else
            return false;
    }
    /// <summary>
    /// Sets the Size of the text, called at the end of texts processing
    /// </summary>
    public void SetRectTransforms()
    {   
        // The reveal starts with the colored mask empty and the plain mask covering the whole text
        // width.
        coloredMask.sizeDelta = new Vector2(0, constHeight);
        maskContainerRT.sizeDelta = new Vector2(coloredTextRT.rect.width, constHeight);
        normalMask.sizeDelta = new Vector2(maskContainerRT.rect.width, constHeight);

        // The background is wider than the text by offsetBackground, which is 100 to 200 units.
        backgroundRectTransform.sizeDelta = new Vector2(maskContainerRT.rect.width + offsetBackground, constHeight);

        progressPreviewContainer.gameObject.SetActive(true);
        // Places the preview at the text's left edge, so a 600 wide text puts it at x = -300.
        progressPreviewContainer.anchoredPosition = new Vector3(-(maskContainerRT.rect.width / 2) , 0 );
    }
    public void SetPreview(bool pLaunchPreview)
    {
        if (!isDisplayed)
            DisplayHideTextSubtitle(true);

        if (pLaunchPreview)
        {
            previewUpperImage.fillAmount = 0;
            // Fills the preview image from 0 to 1 over previewTime / 1000 seconds, which is 2 s
            // for 2000; the completion then starts the coloring.
            tweenPreviewProgress = DOVirtual.Float(0, 1, KaraokePlayer.Instance.previewTime / 1000, UpdatePreviewProgression)
                .OnComplete(CallBackPreviewProgress);
        }
        else
        {
            // Without a preview the image is shown full and white at once, the state that
            // CallBackPreviewProgress leaves it in.
            previewUpperImage.fillAmount = 1;
            previewUpperImage.color = Color.white;
            myColoringTextCoroutine = ColoringTextCoroutine();
            StartCoroutine(myColoringTextCoroutine);
        }
    }
    /// <summary>
    /// Called as long as we sing in our lyrics
    /// </summary>
    IEnumerator ColoringTextCoroutine()
    {
        percentage = 0;
        float lPercentage = 0;

        // Line length in seconds: a line from 2000 to 4500 ms colors over 2.5 s.
        float transitionTime = currentLineObject.StopMilli - currentLineObject.StartMilli;
        transitionTime /= 1000;

        while (percentage <= 1)
        {
            // Counts frame time instead of reading the stopwatch, so the reveal halts while
            // PlayPauseCoroutines has stopped the coroutine and goes on from the same point when
            // it is resumed.
            lPercentage += Time.deltaTime;
            percentage = lPercentage / transitionTime;

            // With a 600 wide text, after 1 s of a 2.5 s line the percentage is 0.4, which gives
            // masks 240 and 360 wide.
            coloredMask.sizeDelta = new Vector2(maskContainerRT.rect.width * percentage, constHeight);
            normalMask.sizeDelta = new Vector2(maskContainerRT.rect.width * (1 - percentage), constHeight);

            yield return null;
        }

        coloredText.text = string.Empty;
        normalText.text = string.Empty;
        ResetPreviewProgress();

        // Advancing the index and starting a new CoreCoroutine here is what chains the lines
        // during play.
        currentLineIndex++;

        myCoreCoroutine = CoreCoroutine();
        StartCoroutine(myCoreCoroutine);

        yield return null;
    }
    /// <summary>
    /// Clears the texts and goes back to the first line, ready for the next start
    /// </summary>
    public void SetTextIdle()
    {
        // Goes back to the first line and leaves a fresh, unstarted CoreCoroutine, so the next
        // play starts the lyrics again.
        currentLineIndex = 0;

        coloredText.text = string.Empty;
        normalText.text = string.Empty;
        ResetPreviewProgress();

        // When called from CoreCoroutine, this also stops that running coroutine, which then ends
        // at its yield break.
        StopCoroutines();
        myCoreCoroutine = CoreCoroutine();
    }
    /// <summary>
    /// Called to init the class that hold the lyrics
    /// </summary>
    public void InitTextSubtitle()
    {
        currentLineIndex = 0;
        ResetPreviewProgress();

        coloredText.text = string.Empty;
        normalText.text = string.Empty;
        // With the list empty, a CoreCoroutine started now goes straight to SetTextIdle.
        listLineObject.Clear();
        
        StopCoroutines();
        myCoreCoroutine = CoreCoroutine();
    }
    /// <summary>
    /// Shows or hides the subtitle background and the preview progression
    /// </summary>
    public void DisplayHideTextSubtitle(bool pDisplay)
    {
        isDisplayed = pDisplay;
        backgroundRectTransform.gameObject.SetActive(pDisplay);
        progressPreviewContainer.gameObject.SetActive(pDisplay);
    }

    public void PlayPauseCoroutines(bool pBool)
    {
        if(pBool)
        {
            // Passing the stored enumerators back to StartCoroutine resumes them from where they
            // were stopped, not from their start.
            if (myCoreCoroutine != null)
                StartCoroutine(myCoreCoroutine);
            if (myColoringTextCoroutine != null)
                StartCoroutine(myColoringTextCoroutine);
            if (tweenPreviewProgress != null)
                tweenPreviewProgress.Play();
        }
        else
        {
            if (myCoreCoroutine != null)
                StopCoroutine(myCoreCoroutine);
            if (myColoringTextCoroutine != null)
                StopCoroutine(myColoringTextCoroutine);
            if (tweenPreviewProgress != null)
                tweenPreviewProgress.Pause();
        }
    }
    public void StopCoroutines()
    {
        if (myCoreCoroutine != null)
        {
            StopCoroutine(myCoreCoroutine);
            // Nulled so a later PlayPauseCoroutines(true) does not restart a coroutine stopped
            // here.
            myCoreCoroutine = null;
        }

        if (myColoringTextCoroutine != null)
        {
            StopCoroutine(myColoringTextCoroutine);
            myColoringTextCoroutine = null;
        }

        if (tweenPreviewProgress != null)
        {
            tweenPreviewProgress.Pause();
            tweenPreviewProgress = null;
        }
    }

    public void ResetPreviewProgress()
    {
        progressPreviewContainer.gameObject.SetActive(false);
        // Puts the preview back into its empty progressing color for the next line.
        previewUpperImage.color = progressingColor;
        previewUpperImage.fillAmount = 0;
    }
    public void UpdatePreviewProgression(float pProgress)
    {
        previewUpperImage.fillAmount = pProgress;
    }
    public void CallBackPreviewProgress()
    {
        previewUpperImage.color = Color.white;
        myColoringTextCoroutine = ColoringTextCoroutine();
        StartCoroutine(myColoringTextCoroutine);
        // Dropped so that pausing afterwards no longer touches the finished tween.
        tweenPreviewProgress = null;
    }

    #endregion
}
