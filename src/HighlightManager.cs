/*
 * Plays a timed intro. After _loadingTime seconds of real time, unaffected by Time.timeScale,
 * every listed text and image and the logo fade to transparent over 2 seconds. The scene
 * _nextSceneToLoad is loaded directly once the logo fade completes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class HighlightManager : MonoBehaviour
{
    [SerializeField] private string _nextSceneToLoad;
    [SerializeField] private float _loadingTime;
    [SerializeField] private List<TextMeshProUGUI> _fadingTxts;
    [SerializeField] private List<Image> _fadingImgs;
    [SerializeField] private Image _logoTrigger;

    private void Start()
    {
        StartCoroutine("Timer");
    }

    IEnumerator Timer()
    {
        yield return new WaitForSecondsRealtime(this._loadingTime);
        foreach (TextMeshProUGUI txt in _fadingTxts)
        {
            txt.DOFade(0, 2f);
        }
        foreach (Image img in _fadingImgs)
        {
            img.DOFade(0, 2f);
        }

        this._logoTrigger.DOFade(0, 2f).OnComplete(LoadCallback);
    }

    void LoadCallback()
    {
        SceneManager.LoadScene(_nextSceneToLoad);
    }
}
