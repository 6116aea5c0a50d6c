/*
 * Handles paging: the pages container slides along X so one page fills the canvas, with arrows, a
 * typed title and a title colour taken from the page. Awake caches components and resizes the grid
 * cells to the canvas. Start jumps to the page from GameManagerContexte, sizes the registered
 * sound selection menus and sets the background layers drifting. SwitchCard changes the page and
 * stops any playing sound first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;


public class UIManagerContexte : MonoBehaviour
{
    private static UIManagerContexte instance = null;
    public static UIManagerContexte Instance
    {
        get { return instance; }
    }

    [SerializeField]
    private GameObject m_generalCanvas;
    [SerializeField]
    private GameObject m_pagesContainer;
    [SerializeField]
    private GameObject m_leftArrow;
    [SerializeField]
    private GameObject m_rightArrow;
    [SerializeField]
    private List<string> m_pagesNames;

    [SerializeField]
    private TextMeshProUGUI m_TitleTxt;
    [SerializeField]
    private Image m_TitleBG;

    public List<GameObject> soundSelector;

    private RectTransform m_canvasRect;
    private RectTransform m_pagesContRect;
    private RectTransform m_soundSelecRect;
    private GridLayoutGroup m_pagesContLayoutGrid;
    private ContextPageManager m_cpManager;

    private float m_pageContCurrPosX;
    private float m_cellSize;
    private int m_currentContextPage;

    private bool m_firstLaunch;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;

        m_firstLaunch = true;

        soundSelector = new List<GameObject>();
        m_canvasRect = m_generalCanvas.GetComponent<RectTransform>();
        m_pagesContRect = m_pagesContainer.GetComponent<RectTransform>();
        m_pagesContLayoutGrid = m_pagesContainer.GetComponent<GridLayoutGroup>();
        m_cpManager = m_pagesContainer.GetComponent<ContextPageManager>();
        m_pageContCurrPosX = m_pagesContRect.anchoredPosition.x;
        // Read before the cell is resized below, so SwitchCard steps by the cell width set in the
        // scene, not by the canvas width.
        m_cellSize = m_pagesContLayoutGrid.cellSize.x;
        m_currentContextPage = GameManagerContexte.Instance.loadedPage;

        m_pagesContLayoutGrid.cellSize = GetCanvasSize();

        // The grid on the pages container must be disabled in the scene, otherwise Awake throws
        // here.
        if (m_pagesContLayoutGrid.enabled == true)
        {
            throw new System.Exception("LE COMPOSANT GRID LAYOUT GROUP DE PAGES CONTAINER DOIT ETRE DESACTIVE");
        }
    }

    void Start()
    {
        // GoToPage snaps to the start page at once; UpdateUI then sets the arrows, title and
        // colour for it.
        GoToPage(m_currentContextPage);
        UpdateUI();

        foreach (var item in soundSelector)
        {
            RectTransform currRT = item.GetComponent<RectTransform>();
            SoundSelectionMenu ssMenu = item.GetComponent<SoundSelectionMenu>();

            // Menus get the canvas height minus this border and their background gets the full
            // height. For example, a canvas 1080 high gives 1000 and 1080. Zero duration applies
            // the size at once.
            float border = 80f;

            Vector2 target = new Vector2(currRT.sizeDelta.x, GetCanvasHeight() - border);
            currRT.DOSizeDelta(target, 0, true);

            Vector2 targetBGRect = new Vector2(ssMenu.backgrndRectComp.sizeDelta.x, GetCanvasHeight());
            ssMenu.backgrndRectComp.DOSizeDelta(targetBGRect, 0, true);
        }

        // Three closed loops of growing size, 10, 25 and 50 units. Each starts and ends at the
        // origin, so the endless 15-second linear loops have no jump.
        Vector3[] path = new Vector3[6];
        path[0] = new Vector3(0, 0);
        path[1] = new Vector3(10, 0);
        path[2] = new Vector3(10, 10);
        path[3] = new Vector3(-10, 0);
        path[4] = new Vector3(0, -10);
        path[5] = new Vector3(0, 0);

        Vector3[] path1 = new Vector3[6];
        path1[0] = new Vector3(0, 0);
        path1[1] = new Vector3(25, 0);
        path1[2] = new Vector3(25, 25);
        path1[3] = new Vector3(-25, 0);
        path1[4] = new Vector3(0, -25);
        path1[5] = new Vector3(0, 0);

        Vector3[] path2 = new Vector3[6];
        path2[0] = new Vector3(0, 0);
        path2[1] = new Vector3(50, 0);
        path2[2] = new Vector3(50, 50);
        path2[3] = new Vector3(-50, 0);
        path2[4] = new Vector3(0, -50);
        path2[5] = new Vector3(0, 0);

        // Only direct children of each page are searched. A name containing BackgroundLayer picks
        // its path by the first digit tested, 1 then 2 then 3, so BackgroundLayer12 takes the
        // smallest loop.
        foreach (var item in m_pagesContainer.transform)
        {
            foreach (Transform child in ((Transform)item))
            {
                if (child.name.IndexOf("BackgroundLayer") != -1)
                {
                    if (child.name.IndexOf("1") != -1)
                    {
                        child.DOLocalPath(path, 15, PathType.CatmullRom).SetEase(Ease.Linear).SetLoops(-1);
                    }
                    else if (child.name.IndexOf("2") != -1)
                    {
                        child.DOLocalPath(path1, 15, PathType.CatmullRom).SetEase(Ease.Linear).SetLoops(-1);
                    }
                    else if (child.name.IndexOf("3") != -1)
                    {
                        child.DOLocalPath(path2, 15, PathType.CatmullRom).SetEase(Ease.Linear).SetLoops(-1);
                    }
                }
            }
        }
    }

    void GoToPage(int pageNum)
    {
        float pos;

        // Each page index has a fixed container X; any other value falls back to page 0's
        // position.
        switch (pageNum)
        {
            case 0:
                pos = 4095f;
                break;
            case 1:
                pos = 2047f;
                break;
            case 2:
                pos = -1f;
                break;
            case 3:
                pos = -2049f;
                break;
            case 4:
                pos = -4097f;
                break;
            default:
                pos = 4095f;
                break;
        }

        m_pageContCurrPosX = pos;
        m_pagesContRect.DOLocalMoveX(pos, 0);
        // Puts the current page last among its siblings so it draws above the others.
        m_cpManager.contextPages[m_currentContextPage].transform.SetAsLastSibling();
    }

    public void SwitchCard(bool goRight)
    {
        if (GameManagerContexte.Instance.currentPlaying != null)
            GameManagerContexte.Instance.currentPlaying.Stop();

        if (goRight)
        {
            // Going right subtracts one cell width. The new X is stored as the target rather than
            // read back, so a tap during the 1.5-second elastic tween continues from where the
            // last tween will land.
            float targetPos = m_pageContCurrPosX - m_cellSize;
            m_pagesContRect.DOLocalMoveX(targetPos, 1.5f, true).SetEase(Ease.OutElastic, 1f, 0.9f);

            m_pageContCurrPosX = targetPos;
            m_currentContextPage += 1;
        }
        else
        {
            float targetPos = m_pageContCurrPosX + m_cellSize;
            m_pagesContRect.DOLocalMoveX(targetPos, 1.5f, true).SetEase(Ease.OutElastic, 1f, 0.9f);

            m_pageContCurrPosX = targetPos;
            m_currentContextPage -= 1;
        }

        UpdateUI();
    }

    void UpdateUI()
    {
        // The left arrow is hidden at index 0 or below and the right arrow at the last page or
        // beyond; the other arrow shows again, and the pages in between show both.
        if (m_currentContextPage <= 0)
        {
            m_leftArrow.SetActive(false);
            m_rightArrow.SetActive(m_cpManager.contextPages.Count > 1);
        }
        else if (m_currentContextPage >= m_cpManager.contextPages.Count - 1)
        {
            m_rightArrow.SetActive(false);
            m_leftArrow.SetActive(true);
        }
        else
        {
            m_leftArrow.SetActive(true);
            m_rightArrow.SetActive(true);
        }

        m_TitleTxt.DOText(m_pagesNames[m_currentContextPage], .5f);
        UpdateColors();

        // Guarded for a scene without a Popin. The popup closes at once so no text stays on from
        // the old page.
        if (Popin.instance != null)
            Popin.instance.Close(true);

        m_cpManager.contextPages[m_currentContextPage].transform.SetAsLastSibling();
    }

    void UpdateColors()
    {
        // Reads the colour from a fixed child path, 3 then 1 then 0, of the current page, so every
        // page must keep that hierarchy.
        Image tempImg = m_cpManager.contextPages[m_currentContextPage].transform.GetChild(3).GetChild(1).GetChild(0).GetComponent<Image>();
        // Rebuilt from r, g and b only, so the title background gets alpha 1 whatever the source
        // alpha is.
        m_TitleBG.DOColor(new Color(tempImg.color.r, tempImg.color.g, tempImg.color.b), 0.5f);
    }

    public Vector2 GetCanvasSize()
    {
        return m_canvasRect.sizeDelta;
    }


    public float GetCanvasHeight()
    {
        return m_canvasRect.sizeDelta.y;
    }
}
