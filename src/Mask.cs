/*
 * Animates one mask's button. Start caches the Image of child index 3 and the text of child index
 * 4, and Animate fades that background to opaque and the text to white over 2 seconds.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Mask : MonoBehaviour
{
    #region Variables
    public List<GameObject> backgrounds;
    private Image btnBg;
    private TMPro.TextMeshProUGUI btnTxt;
    #endregion

    #region BaseMethods
    void Start()
    {
        btnBg = transform.GetChild(3).GetComponent<Image>();
        btnTxt = transform.GetChild(4).GetComponent<TMPro.TextMeshProUGUI>();
    }
    #endregion

    #region CustomMethods
    public void Animate()
    {
        btnBg.DOFade(1, 2f);
        btnTxt.DOColor(Color.white, 2f);
    }
    #endregion
}
