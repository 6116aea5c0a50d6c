/*
 * Base for draggable objects and drop targets. InteractiveEventTrigger calls these empty virtual
 * hooks, and subclasses override the ones they need.
 */
using UnityEngine;

public class BaseInteractive : MonoBehaviour
{
    //Variables
    [SerializeField]
    [Header("Object Type")]
    public InteractiveType selfInteractiveType;
    protected RectTransform _rectTransform;

    //Methods
    protected virtual void Start()
    {
        // Subclasses that override Start must call base.Start so _rectTransform is set.
        _rectTransform = GetComponent<RectTransform>();
    }

    public virtual void MouseDown()
    {

    }

    public virtual void MouseUp()
    {

    }

    public virtual void OnMouseEnter()
    {

    }

    public virtual void OnMouseExit()
    {

    }

    public virtual void InitDrag()
    {

    }

    public virtual void MouseDrag()
    {

    }

    public virtual void EndDrag()
    {

    }
}
