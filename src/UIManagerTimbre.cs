/*
 * Holds the Timbre game's UI objects, puts each instrument into its own container of the instrument menu
 * and plays the curtains' open or close animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManagerTimbre : MonoBehaviour
{
    public GameObject         instruMenu;
    public GameObject         UIContainer;
    public GameObject         MenuBtn;
    public GameObject         LevelBtn;
    public GameObject         levelSelector;
    public GameObject         classicTimbreElements;
    public GameObject         ghostModeTimbreElements;
    public GameObject         tutorialPanel;
    public List<Button>       levelsBtns;

    private static UIManagerTimbre  instance = null;
    public static UIManagerTimbre   Instance
    {
        get { return instance; }
    }

    [Header("Instruments")]
    [SerializeField]
    private GameObject        _instruBox;
    [SerializeField]
    private GameObject        _prefabInstruContainer;
    private List<GameObject>  _instruContainerList;

    [Header("Curtains")]
    [SerializeField]
    private Animator          _curtainsAnimator;

    private void Awake()
    {
        // A second UIManagerTimbre destroys its own object, so Instance stays the first one;
        // Instance is null until some Awake has run.
        if (instance != null && instance != this)
        {
            Object.Destroy(gameObject);
            return;
        }
        instance = this;
        // The list is made here, so InitScrollContainer and ClearInstruMenu need Awake to have run
        // first.
        _instruContainerList = new List<GameObject>();
    }

    public void    InitScrollContainer(GameObject instru)
    {
        // Each instrument gets a fresh container under _instruBox, and the list records it so
        // ClearInstruMenu can destroy every container later.
        GameObject lContainer = Instantiate(_prefabInstruContainer, Vector3.zero, Quaternion.identity, _instruBox.transform);
        _instruContainerList.Add(lContainer);
        instru.transform.SetParent(lContainer.transform);
        // The container was placed at world origin too, so this puts the instrument on its
        // container's position.
        instru.transform.position = Vector3.zero;
    }

    public void    ClearInstruMenu()
    {
        // Destroying a container also destroys any instrument parented inside it.
        foreach (GameObject container in _instruContainerList)
            Destroy(container);
        _instruContainerList.Clear();
    }

    public void    OpenCloseCurtains(bool open)
    {
        // These state names must match states in the curtains' Animator.
        if (open)
            _curtainsAnimator.Play("OpenCurtains");
        else
            _curtainsAnimator.Play("CloseCurtains");
    }
}
