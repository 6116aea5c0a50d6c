/*
 * Forwards each CallBackAnim call to the listeners of a serialized UnityEvent, which Awake creates
 * if none was assigned.
 */
using UnityEngine.Events;
using UnityEngine;

public class CallBackAnimTool : MonoBehaviour
{
    public UnityEvent callBackAnimation;

    private void Awake()
    {
        if(callBackAnimation == null)
        {
            callBackAnimation = new UnityEvent();
        }
    }

    public void CallBackAnim()
    {
        callBackAnimation.Invoke();
    }
}
