/*
 * Forwards drag, press and hover events from the EventSystem to the InteractiveObject or
 * InteractiveTarget on the same GameObject. The overrides do not call the base EventTrigger, so
 * entries set in its inspector list for these events do not run.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InteractiveEventTrigger : EventTrigger
{
    //Variables
    private BaseInteractive interactiveComponent;

    //Methods
    void Start()
    {
        // An InteractiveObject is preferred if both components are present, and the handlers below
        // assume that one of them is.
        if (GetComponent<InteractiveObject>())
            interactiveComponent = GetComponent<InteractiveObject>();
        else if (GetComponent<InteractiveTarget>())
            interactiveComponent = GetComponent<InteractiveTarget>();
    }

    public override void OnBeginDrag(PointerEventData data)
    {
        interactiveComponent.InitDrag();
    }

    public override void OnDrag(PointerEventData data)
    {
        interactiveComponent.MouseDrag();
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        interactiveComponent.EndDrag();
    }

    public override void OnPointerDown(PointerEventData data)
    {
        interactiveComponent.MouseDown();
    }

    public override void OnPointerUp(PointerEventData data)
    {
        interactiveComponent.MouseUp();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        interactiveComponent.OnMouseEnter();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        interactiveComponent.OnMouseExit();
    }
}
