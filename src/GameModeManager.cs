/*
 * Tracks the currently chosen interactive object and target, and reports whether they form a pair,
 * through one scene-wide instance reached by Instance. It also subscribes to the mode change event
 * of FriezeManager, though its handler has an empty body.
 */
using UnityEngine;

public class GameModeManager : MonoBehaviour
{
    #region Instancing
    private static GameModeManager instance = null;

    public static GameModeManager Instance
    {
        get { return instance; }
    }
    #endregion

    #region PairDetection
    [Space] [Header("Pair Detection")] public BaseInteractive currentObject;
    public BaseInteractive currentTarget;

    private InteractiveType currentObjectType { get { if (currentObject != null) return currentObject.selfInteractiveType; return InteractiveType.none; } }
    private InteractiveType currentTargetType { get { if (currentTarget != null) return currentTarget.selfInteractiveType; return InteractiveType.none; } }

    /// <summary>
    /// True only when both slots hold an object of the same type. Two objects of type X give true,
    /// a null target reads as none and gives false, and two nulls both read as none but are
    /// excluded.
    /// </summary>
    public bool isInteractivesPaired
    {
        get
        {
            return currentTargetType == currentObjectType
                && currentObjectType != InteractiveType.none
                && currentTargetType != InteractiveType.none;
        }
    }
    #endregion

    #region Methods
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
    }
    void Start()
    {
        // Relies on FriezeManager.Instance having been set in that object's Awake, which runs
        // before this Start.
        FriezeManager.Instance.onGameModeChangeEvent.AddListener(CallBackModeChange);
    }

    public void ManageCurrentObject(BaseInteractive pObject = null)
    {
        if (pObject != null)
        {
            currentObject = pObject;
            print("Object : " + pObject.name);
        }
        else
        {
            currentObject = null;
        }
    }
    public void ManageCurrentTarget(BaseInteractive pTarget = null)
    {
        if (pTarget != null)
        {
            currentTarget = pTarget;
            print("Object : " + pTarget.name);
        }
        else
        {
            currentTarget = null;
        }
    }
    #endregion

    #region CallBacks

    public void CallBackModeChange(FriezeMode pNewMode)
    {
    }
    #endregion
}
