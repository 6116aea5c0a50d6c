/*
 * Launches Main through LaunchScene and checks three things: GlobalDatas becomes the lasting
 * instance, its loading and fade objects are hidden once Main is active, and any second
 * GlobalDatas activated later is destroyed.
 */
using System;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShellTests : SceneTest
{
    [Fact]
    public void J1_LaunchKeepsGlobalDatasAndOpensTheDesiredScene()
    {
        // Console output is captured so the test can look for the microphone permission message.
        var console = new StringWriter();
        Console.SetOut(console);
        var datas = LaunchScene.Build("Main");

        Assert.True(Host.RunUntil(() => Host.ActiveScene == "Main"));
        Host.Frame();

        Assert.Contains("microphone autorisée", console.ToString());
        Assert.Same(datas, GlobalDatas.Instance);
        Assert.True(datas != null);
        Assert.False(Host.Get<GameObject>(datas, "loadingSceneObject").activeSelf);
        Assert.False(Host.Get<Image>(datas, "fadeImage").gameObject.activeSelf);

        var second = Obj("GlobalDatas", active: false);
        var copy = Add<GlobalDatas>(second, "loadingSceneObject", Obj("Loading"),
            "m_flowerLoading_1", Host.Get<FlowerLoading>(datas, "m_flowerLoading_1"),
            "m_flowerLoading_2", Host.Get<FlowerLoading>(datas, "m_flowerLoading_2"));
        second.SetActive(true);
        Host.Frame();
        // Uses == rather than Assert.Null because the engine's equality reports a destroyed object
        // as null; the copy is destroyed and the original is kept.
        Assert.True(copy == null);
        Assert.True(datas != null);
        Assert.Same(datas, GlobalDatas.Instance);
    }
}
