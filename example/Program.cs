// The start: does the engine's part for the launch scene and no more. It builds the scene's objects as the
// scene holds them (GlobalDatas with its loading screen, and an AppLauncher), runs frames until the scene that
// AppLauncher asks for is active, and prints that scene's name.
using System;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public static class LaunchScene
{
    /// <summary>Builds the launch scene: the object "GlobalDatas" and an AppLauncher that asks for desiredScene.</summary>
    public static GlobalDatas Build(string desiredScene)
    {
        var root = new GameObject("GlobalDatas");
        root.SetActive(false);
        var datas = root.AddComponent<GlobalDatas>();
        var loadingScreen = Child("LoadingScreen", root);
        loadingScreen.SetActive(false);
        var container = Child("FlowerContainer", loadingScreen);
        ((RectTransform)container.transform).sizeDelta = new Vector2(800, 600);
        Host.Set(datas, "loadingSceneObject", loadingScreen);
        Host.Set(datas, "loadingSlider", Child("Slider", loadingScreen).AddComponent<Slider>());
        Host.Set(datas, "fadeImage", Child("FadeImage", root).AddComponent<Image>());
        Host.Set(datas, "m_flowerContainer", (RectTransform)container.transform);
        Host.Set(datas, "m_flowerLoading_1", Flower("Flower1", container));
        Host.Set(datas, "m_flowerLoading_2", Flower("Flower2", container));
        for (int i = 1; i <= 3; i++) Host.Get<System.Collections.Generic.List<Sprite>>(datas, "m_listImageFlowers").Add(new Sprite { name = "Flower" + i });
        Host.Set(datas, "timeFade", 0.3f);
        datas.flowerTime_In = 0.4f;
        datas.flowerTime_Out = 0.4f;
        root.SetActive(true);

        var launcher = new GameObject("AppLauncher");
        launcher.SetActive(false);
        Host.Set(launcher.AddComponent<AppLauncher>(), "desiredScene", desiredScene);
        launcher.SetActive(true);
        return datas;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static FlowerLoading Flower(string name, GameObject container)
    {
        var flower = Child(name, container);
        flower.AddComponent<Image>();
        return flower.AddComponent<FlowerLoading>();
    }
}

public static class Program
{
    public static int Main()
    {
        LaunchScene.Build("Main");
        if (!Host.RunUntil(() => Host.ActiveScene == "Main"))
        {
            Console.WriteLine("The scene \"Main\" never became active.");
            return 1;
        }
        Console.WriteLine("Active scene: " + Host.ActiveScene);
        return 0;
    }
}
