/*
 * Drives one flower image on the loading screen. Once started, a coroutine keeps moving the image
 * to a random spot, swapping in a random sprite and fading it in and out, with positions, sprites
 * and fade times taken from GlobalDatas. GlobalDatas sets the two delays and starts and stops two
 * of these together.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FlowerLoading : MonoBehaviour
{
    private Image m_image;
    private IEnumerator m_animationCoroutine;
    private RectTransform m_rectTrans;

    [HideInInspector] public float delayStart;
    [HideInInspector] public float delayEnd;

    private void Start()
    {
        m_rectTrans = GetComponent<RectTransform>();
        m_image = GetComponent<Image>();
    }

    public void StartAnimation()
    {
        // Kept so StopAnimation can stop this exact coroutine instance.
        m_animationCoroutine = AnimationFlower();
        StartCoroutine(m_animationCoroutine);
    }

    public void StopAnimation()
    {
        if (m_animationCoroutine != null) StopCoroutine(m_animationCoroutine);
        // Cancels any fade still running before the 1 second fade-out starts, so two tweens never
        // drive the alpha at once.
        m_image.DOKill();
        if (m_image.color.a != 0) m_image.DOFade(0f, 1.0f).SetEase(Ease.OutExpo);
    }


    IEnumerator AnimationFlower()
    {
        m_image.color = new Color(1,1,1,0);
        
        yield return new WaitForSeconds(delayStart);
        
        while (true)
        {
            m_rectTrans.anchoredPosition = GlobalDatas.Instance.GetRandomPos();
            m_image.sprite = GlobalDatas.Instance.GetRandomSprite();
            m_image.DOFade(1f, GlobalDatas.Instance.flowerTime_In).SetEase(Ease.OutCubic);
            yield return new  WaitForSeconds(GlobalDatas.Instance.flowerTime_In);
            m_image.DOFade(0f, GlobalDatas.Instance.flowerTime_Out).SetEase(Ease.OutExpo);
            yield return new WaitForSeconds(GlobalDatas.Instance.flowerTime_Out);
            yield return new WaitForSeconds(delayEnd);
            yield return null;
        }
    }
}
