/*
 * Manages the menu canvas through a scene-wide instance. It keeps the panel list, toggles panels
 * by name with at most one opened through it at a time, and reports the canvas size that
 * MaskManager uses to size its masks. Opening is refused while a panel is open or
 * MaskManager.isAnimate is set. Escape toggles the panel named "QuitPanel".
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class UIManager : MonoBehaviour {
	#region Instancing

	private static UIManager instance = null;

	/// <summary>
	/// Get the level controller instance
	/// </summary>
	public static UIManager Instance
	{
		get { return instance; }
	}

	#endregion INSTANCING SECTION

	#region variables

    public List<GameObject> myPanels = new List<GameObject>();
    private RectTransform m_canvasRect;
    private bool _isPanelOpen = false;
    private bool _canOpenPanel
    {
        get
        {
            return !this._isPanelOpen && !MaskManager.Instance.isAnimate;
        }
    }

	#endregion

	#region Base Methods

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		instance = this;
	    // The RectTransform on this object is taken as the canvas for GetCanvasSize and
	    // GetCanvasHeight.
	    m_canvasRect = GetComponent<RectTransform>();
	}

	void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            OpenClosePanel("QuitPanel");
        }
    }

    public GameObject GetPanel(string panelName)
    {
        foreach (GameObject panel in this.myPanels)
        {
            if (panel.name == panelName)
            {
                return panel;
            }
        }

        // The first panel with a matching name wins; an unknown name throws, so callers must pass
        // the exact name.
        throw new System.Exception("There is no panel called " + panelName);
    }

    public void OpenClosePanel(string desiredPanel)
    {
        var panel = GetPanel(desiredPanel);

        // Closing is always allowed and clears the flag; opening needs _canOpenPanel.
        if (panel.activeInHierarchy)
        {
            panel.SetActive(false);
            this._isPanelOpen = false;            
        }
        else
        {
            if (this._canOpenPanel)
            {
                panel.SetActive(true);
                this._isPanelOpen = true;
            }            
        }
    }

	public void OnClickResetBtn()
	{
	    if (!GameManager.Instance.debugMode)
	    {
	        GlobalDatas.Instance.ResetDatas();
	    }
    }

    public Vector2 GetCanvasSize()
    {
        return m_canvasRect.sizeDelta;
	}

    public void DoOutro()
    {
        // Mirrors the intro check in GameManager, using the same GamePanel path under the first
        // panel.
        if (GlobalDatas.Instance.firstTimeInApp == 1)
        {
            myPanels[0].transform.Find("UIBottomCenter").transform.Find("GamePanel").GetComponent<Animator>().Play("JeuOutroAnim");
        }
    }

    public float GetCanvasHeight()
    {
        return m_canvasRect.sizeDelta.y;
    }

	#endregion
}
