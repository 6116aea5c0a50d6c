/*
 * Stretches this rect over its parent with its anchors and centres its pivot once, on Start;
 * Update does nothing.
 */
using UnityEngine;

public class ViewportScaler : MonoBehaviour
{
    RectTransform rectComp;

    void Start()
    {
        rectComp = GetComponent<RectTransform>();
        rectComp.anchorMin = new Vector2(0, 0);
        rectComp.anchorMax = new Vector2(1, 1);
        rectComp.pivot = new Vector2(0.5f, 0.5f);
    }

    void Update()
    {
    }
}
