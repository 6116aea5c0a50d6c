/*
 * Tests the frieze: mode switching and drag-and-drop of pieces onto targets. A FriezeManager with
 * a sprite-swapping mode button sits beside a GameModeManager, a typeA target under a row, a typeB
 * target, and a typeA piece alone in a container, each object with an InteractiveEventTrigger.
 * SwapGameMode toggles discovery and game modes, swaps the button sprite and raises
 * onGameModeChangeEvent. A piece dropped on a target of another type goes back. A piece dropped on
 * its own type snaps to that target.
 */
using System.Collections.Generic;
using Assets.Scripts.Karaoke;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FriezeTests : SceneTest
{
    [Fact]
    public void J19_ModeSwapsAndObjectsSnapOntoTargetsOfTheirOwnType()
    {
        var scene = Obj("Frieze", active: false);
        var on = new Sprite { name = "on" };
        var off = new Sprite { name = "off" };
        var buttonImage = Add<Image>(Obj("ModeButton", scene));
        var frieze = Add<FriezeManager>(scene, "gameModeButton", new UtilsLib.ButtonSwapSprite { ButtonImage = buttonImage, OnSprite = on, OffSprite = off });
        Add<GameModeManager>(scene);
        var target = Add<InteractiveTarget>(Obj("Target", Obj("Row", scene)), "selfInteractiveType", InteractiveType.typeA);
        target.transform.localPosition = new Vector3(300, 40, 0);
        Add<InteractiveEventTrigger>(target.gameObject);
        var other = Add<InteractiveTarget>(Obj("Other", scene), "selfInteractiveType", InteractiveType.typeB);
        Add<InteractiveEventTrigger>(other.gameObject);
        var firstContainer = Obj("Container", scene);
        var piece = Add<InteractiveObject>(Obj("Piece", firstContainer), "selfInteractiveType", InteractiveType.typeA);
        var pieceImage = Add<Image>(piece.gameObject);
        Add<InteractiveEventTrigger>(piece.gameObject);
        scene.SetActive(true);
        Host.Frame();

        var modes = new List<FriezeMode>();
        frieze.onGameModeChangeEvent.AddListener(modes.Add);
        Assert.Equal(FriezeMode.discoveryMode, frieze.currentMode);
        Assert.Same(on, buttonImage.sprite);
        frieze.SwapGameMode();
        Assert.Equal(FriezeMode.gameMode, frieze.currentMode);
        Assert.Same(off, buttonImage.sprite);
        frieze.SwapGameMode();
        Assert.Same(on, buttonImage.sprite);
        Assert.Equal(new[] { FriezeMode.gameMode, FriezeMode.discoveryMode }, modes);

        // A wrong-type drop turns raycasting off while the piece returns; within 2 s it is back
        // on, with the piece at local zero in its first container.
        Drop(piece.gameObject, other.gameObject);
        Assert.False(pieceImage.raycastTarget);
        Assert.True(Host.RunUntil(() => pieceImage.raycastTarget, 2));
        Assert.Equal(Vector3.zero, piece.transform.localPosition);
        Assert.Same(firstContainer.transform, piece.transform.parent);

        // A matching drop moves the piece under the target's parent at the target's local position
        // (300, 40, 0). Its emptied container is destroyed, so Unity's == null is true, and
        // raycasting stays off.
        Drop(piece.gameObject, target.gameObject);
        Host.Frame();
        Assert.Same(target.transform.parent, piece.transform.parent);
        Assert.Equal(target.transform.localPosition, piece.transform.localPosition);
        Assert.True(firstContainer == null);
        Assert.False(pieceImage.raycastTarget);
    }

    /// <summary>
    /// The target is entered before EndDrag and exited after it, so the drag ends while the target
    /// is hovered.
    /// </summary>
    static void Drop(GameObject piece, GameObject target)
    {
        Host.Send(piece, Pointer.BeginDrag);
        Input.mousePosition = new Vector3(120, 80, 0);
        Host.Send(piece, Pointer.Drag);
        Host.Send(target, Pointer.Enter);
        Host.Send(piece, Pointer.EndDrag);
        Host.Send(target, Pointer.Exit);
    }
}
