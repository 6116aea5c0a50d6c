/*
 * Marks itself as GameModeManager's current target while the pointer is over it. During a drag
 * this works because the dragged image ignores raycasts.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InteractiveTarget : BaseInteractive
{
    public override void OnMouseEnter()
    {
        GameModeManager.Instance.ManageCurrentTarget(this);
    }

    public override void OnMouseExit()
    {
        GameModeManager.Instance.ManageCurrentTarget(null);
    }

    public override void MouseDown()
    {
    }
}
