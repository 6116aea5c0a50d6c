/*
 * Passes pointer enter and exit on its object to its InstrumentPlayer, cached in Start, so
 * hovering while dragging sets or clears GameManagerTimbre's pairFound.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class InstrumentPlayerEventTriggerer : EventTrigger
{
    InstrumentPlayer playerComponent;

    void Start()
    {
        playerComponent = GetComponent<InstrumentPlayer>();
    }

    public override void OnPointerEnter(PointerEventData data)
    {
        playerComponent.MouseOverEnter();
    }


    public override void OnPointerExit(PointerEventData data)
    {
        playerComponent.MouseOverExit();
    }
}
