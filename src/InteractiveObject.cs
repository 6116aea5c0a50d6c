/*
 * Lets an object be dragged under the pointer. When it is dropped while GameModeManager reports it
 * paired with the hovered target, it snaps onto that target; otherwise it bounces back.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class InteractiveObject : BaseInteractive
{
    //Variables
    private Vector3 oldMousePos;

    private Image imageComponent;
    private GameObject firstContainerObject;

    //Methods
    protected override void Start()
    {
        base.Start();
        imageComponent = GetComponent<Image>();
        // Remembers the starting parent, which is destroyed once the object is placed on a target.
        firstContainerObject = _rectTransform.parent.gameObject;
    }

    public override void MouseDown()
    {
    }

    public override void MouseUp()
    {
    }

    public override void InitDrag()
    {
        GameModeManager.Instance.ManageCurrentObject(this);
        // Stops the image catching raycasts, so the target underneath receives the pointer enter
        // and exit events.
        imageComponent.raycastTarget = false;
    }

    public override void MouseDrag()
    {
        transform.position = Input.mousePosition;
    }

    public override void EndDrag()
    {
        if (GameModeManager.Instance.isInteractivesPaired)
        {
            RectTransform targetRectComp = GameModeManager.Instance.currentTarget.GetComponent<RectTransform>();
            _rectTransform.SetParent(targetRectComp.parent);
            _rectTransform.localPosition = targetRectComp.localPosition;
            // Raycasts stay off, so a placed object cannot be dragged again.
            imageComponent.raycastTarget = false;
            Destroy(firstContainerObject);
        }
        else
        {
            // Moves back to its parent's origin; raycasts return only when the bounce finishes.
            _rectTransform.DOLocalMove(Vector3.zero, 0.5f).OnComplete(CallBackGoBack).SetEase(Ease.OutBounce);
        }

        GameModeManager.Instance.ManageCurrentObject(null);

    }

    public void CallBackGoBack()
    {
        imageComponent.raycastTarget = true;
    }
}
