/*
 * Forwards pointer down, pointer up, begin-drag and drag on its object to the Instrument component
 * there. Init must run before the first event, because the handlers call through the reference it
 * caches.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class InstrumentEventTriggerer : EventTrigger
{
    Instrument instrumentComponent;

    public void Init()
    {
        instrumentComponent = GetComponent<Instrument>();
    }

    public override void OnBeginDrag(PointerEventData data)
    {
        instrumentComponent.InitDrag();
    }


    public override void OnDrag(PointerEventData data)
    {
        instrumentComponent.MouseDrag();
    }

    public override void OnPointerDown(PointerEventData data)
    {
        instrumentComponent.MouseDown();
    }

    public override void OnPointerUp(PointerEventData data)
    {
        instrumentComponent.MouseUp();
    }
}
