/*
 * Holds the pages, layout components, the shared selector and the list every SoundPlayer adds
 * itself to, all reached through a static instance set in Awake. Desactivate switches off every
 * listed GridLayoutGroup and ContentSizeFitter, so they stop re-laying out their children, and
 * SoundPlayer calls it on each tap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContextPageManager : MonoBehaviour
{
    private static ContextPageManager instance = null;
    public static ContextPageManager Instance
    {
        get { return instance; }
    }

    public List<GameObject> contextPages;
    public List<GridLayoutGroup> GridLayouts;
    public List<ContentSizeFitter> SizeFilters;

    [HideInInspector]
    public List<SoundPlayer> _soundPlayers;

    public GameObject selector;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;

    }

    public void Desactivate()
    {
        foreach (GridLayoutGroup item in GridLayouts)
        {
            item.enabled = false;
        }

        foreach (ContentSizeFitter item in SizeFilters)
        {
            item.enabled = false;
        }
    }
}
