/*
 * Checks three components in built scenes. DebugGUI draws one box with the recording state as
 * text, and only while isDebugging is set. A clip event at 0.05 s calls CallBackAnimTool's
 * callBackAnimation once. ViewportScaler stretches a RectTransform's anchors over its parent and
 * centres its pivot. Objects given field values are built inactive and activated afterwards, so
 * the values are in place when the components wake.
 */
using Assets.Scripts.Karaoke;
using StandIn;
using UnityEngine;
using Xunit;

public class ComponentTests : SceneTest
{
    [Fact]
    public void J20_DebugGuiShowsRecordingStateOnlyWhenDebugging()
    {
        var root = Obj("Root", active: false);
        Add<AudioRecorder>(root).enabled = false;
        var debug = Add<DebugGUI>(root, "isDebugging", true);
        root.SetActive(true);
        Host.Frame();
        Assert.Equal(new[] { "False" }, Host.GuiBoxes);

        Host.Set(debug, "isDebugging", false);
        Host.Frame();
        Assert.Empty(Host.GuiBoxes);
    }

    [Fact]
    public void J21_AnimationEventInvokesTheCallBack()
    {
        var go = Obj("Animated", active: false);
        var tool = Add<CallBackAnimTool>(go);
        var animation = Add<Animation>(go);
        var clip = new AnimationClip { name = "Anim", length = 0.1f };
        clip.events.Add(new AnimationEvent { time = 0.05f, functionName = "CallBackAnim" });
        animation.AddClip(clip, "Anim");
        go.SetActive(true);
        int calls = 0;
        tool.callBackAnimation.AddListener(() => calls++);

        animation.Play();
        // 0.3 s takes the 0.1 s clip past its event at 0.05 s, and exactly one call is expected.
        Host.RunFor(0.3f);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void J22_ViewportScalerSetsAnchorsAndCentredPivot()
    {
        var go = Obj("Viewport");
        var rect = (RectTransform)go.transform;
        // The pivot starts at the corner so that centring it shows up in the assertion.
        rect.pivot = Vector2.zero;
        Add<ViewportScaler>(go);
        Host.Frame();
        Assert.Equal(new Vector2(0, 0), rect.anchorMin);
        Assert.Equal(new Vector2(1, 1), rect.anchorMax);
        Assert.Equal(new Vector2(0.5f, 0.5f), rect.pivot);
    }
}
