/*
 * Sets this rect's anchors and centres its pivot once, on Start; Update does nothing.
 */
using UnityEngine;

public class ViewportScaler : MonoBehaviour
{
    RectTransform rectComp;

    void Start()
    {
        rectComp = GetComponent<RectTransform>();
        rectComp.anchorMin = new Vector2(1, 0);
        rectComp.anchorMax = new Vector2(0, 1);
        rectComp.pivot = new Vector2(0.5f, 0.5f);
    }

    void Update()
    {
    }
}
