/*
 * Forwards pointer and drag events from Unity's event system to the AnswerElements on the same
 * object; disabling this component through SetInteractivity stops every forwarded call.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;


public class AnswerEventTriggerer : EventTrigger
{
    AnswerElements answerComponent;

    void Start()
    {
        answerComponent = GetComponent<AnswerElements>();
    }

    public override void OnBeginDrag(PointerEventData data)
    {
        answerComponent.InitDrag();
    }


    public override void OnDrag(PointerEventData data)
    {
        answerComponent.MouseDrag();
    }

   public override void OnPointerDown(PointerEventData data)
   {
        answerComponent.MouseDown();
   }

    /// <summary>
    /// Pointer up also arrives without any drag; MouseUp filters that case out.
    /// </summary>
    public override void OnPointerUp(PointerEventData data)
    {
        answerComponent.MouseUp();
    }
}
