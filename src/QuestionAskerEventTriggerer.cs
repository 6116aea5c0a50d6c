/*
 * Forwards pointer enter and exit on the question asker to QuestionAsker, which tracks whether a
 * dragged answer is over it.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class QuestionAskerEventTriggerer : EventTrigger
{
    QuestionAsker questionAComponent;

    void Start()
    {
        questionAComponent = GetComponent<QuestionAsker>();
    }


    /// <summary>
    /// Overriding without calling the base keeps any click, down or up entries configured on this
    /// EventTrigger from running.
    /// </summary>
    public override void OnPointerClick(PointerEventData data)
    {
    }

    public override void OnPointerDown(PointerEventData data)
    {
    }

    public override void OnPointerEnter(PointerEventData data)
    {
        questionAComponent.MouseOverEnter();
    }


    public override void OnPointerExit(PointerEventData data)
    {
        questionAComponent.MouseOverExit();
    }

    public override void OnPointerUp(PointerEventData data)
    {
    }
}
