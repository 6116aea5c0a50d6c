/*
 * Scene tests for the splash and loading flow, the main menu panels, mask deployment, the level
 * carousel and the flower sprites. Menu and Timbre build small scenes that Launch registers on
 * Host by name, so LaunchScene.Build and the scene loaders can switch between them; Go then waits
 * for the named scene plus one frame. Carousel builds a standalone four-page MaskCaroussel, and
 * Pos reads back its content and knob x positions. Each test either launches through GlobalDatas
 * or builds its scene directly, then drives frames and time through Host and asserts on component
 * state.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : SceneTest
{
    /// <summary>
    /// Fully transparent; the last two mask children start invisible so J6 can see the deployed
    /// mask turn its button opaque and its text white.
    /// </summary>
    static readonly Color None = new Color(0, 0, 0, 0);

    static void Menu()
    {
        // The root stays inactive until every child and field is in place, so the components wake
        // with the complete scene.
        var r = Obj("Canvas", active: false);
        ((RectTransform)r.transform).sizeDelta = new Vector2(1000, 600);
        var mm = Add<MaskManager>(r);
        // Two masks, both at x 300 with a sprite; J6 deploys the second one and checks that it
        // ends at x 0 with its sprite cleared.
        for (int i = 0; i < 2; i++)
        {
            var m = Obj("Mask", r);
            var t = m.transform;
            t.localPosition = new Vector3(300, 0);
            m.AddComponent<Image>().sprite = new Sprite();
            // Five children, of which J6 reads only index 0 (a background at x 150), index 3 (a
            // transparent image) and index 4 (transparent text).
            for (int c = 0; c < 5; c++) Obj("C", m);
            t.GetChild(0).localPosition = new Vector3(150, 0);
            t.GetChild(3).gameObject.AddComponent<Image>().color = None;
            t.GetChild(4).gameObject.AddComponent<TextMeshProUGUI>().color = None;
            m.AddComponent<Mask>().backgrounds.Add(t.GetChild(0).gameObject);
            mm.myMasks.Add(m);
        }
        var menu = Obj("Menu", r);
        menu.AddComponent<Animator>();
        Obj("GamePanel", Obj("UIBottomCenter", menu)).AddComponent<Animator>();
        // Order matters: J5 reads myPanels[0] as the menu panel, while QuitPanel and Credits start
        // closed and are found by name.
        Add<UIManager>(r).myPanels.AddRange(new[] { menu, Obj("QuitPanel", r, false), Obj("Credits", r, false) });
        Add<GameManager>(r);
        r.SetActive(true);
    }

    /// <summary>
    /// Holds only what J4 needs to enter and leave the Timbre scene: the two UIManagerTimbre
    /// buttons, one level button and the game manager.
    /// </summary>
    static void Timbre()
    {
        var r = Obj("Timbre", active: false);
        Add<UIManagerTimbre>(r, "MenuBtn", Obj("M", r), "LevelBtn", Obj("L", r)).levelsBtns.Add(Obj("B", r).AddComponent<Button>());
        Add<GameManagerTimbre>(r);
        r.SetActive(true);
    }

    static GlobalDatas Launch(string scene, bool intro = false)
    {
        // Both builders are registered so the scene loaders can reach either scene by name, not
        // only the one being launched.
        Host.RegisterScene("Main", Menu);
        Host.RegisterScene("Timbre", Timbre);
        var d = LaunchScene.Build(scene);
        // Set after Build but before Go runs any frame, so the launch sees the flag; J5 passes
        // true to get the menu intro animation.
        d.launchingApp = intro;
        Go(scene);
        return d;
    }

    static void Go(string scene)
    {
        // Fails the test if the scene never becomes active; the extra frame lets the new scene run
        // once before any assertion.
        Assert.True(Host.RunUntil(() => Host.ActiveScene == scene));
        Host.Frame();
    }

    // 4 pages of 100 wide cells; 100 wide dots in a 400 wide row, so the knob runs -150, -50, 50, 150.
    static MaskCaroussel Carousel()
    {
        var r = Obj("Levels", active: false);
        var content = Obj("Content", r);
        content.AddComponent<GridLayoutGroup>();
        for (int i = 0; i < 4; i++) Obj("Page", content);
        var dots = Obj("Dots", r);
        dots.AddComponent<GridLayoutGroup>();
        ((RectTransform)dots.transform).sizeDelta = new Vector2(400, 100);
        // A single base dot in a 400 wide row; J7 expects it to be copied into four dots named 1
        // to 4, one per page.
        var dot = Obj("1", dots);
        var car = Add<MaskCaroussel>(r, "_contentTransform", content.transform, "_tweenTime", 0.1f, "_leftButton", Obj("Left", r),
            "_rightButton", Obj("Right", r), "_carousselIndicatorContainer", dots.transform, "_baseIndicatorButton", dot.transform,
            "_knobIndicator", Obj("Knob", r).transform);
        // Only the base dot gets this listener; J7 clicks the fourth dot, so the copies are
        // expected to carry it.
        dot.AddComponent<Button>().onClick.AddListener(car.ClickedCarrouselIndicator);
        r.SetActive(true);
        // Two frames let the carousel lay out its dots and knob before any position is read.
        Host.Frames(2);
        return car;
    }

    /// <summary>
    /// Returns {content x, knob x}; on the first page that is {0, -150}, and each page step moves
    /// the values by -100 and +100.
    /// </summary>
    static float[] Pos(MaskCaroussel car) => new[] { "_contentTransform", "_knobIndicator" }.Select(f => Host.Get<Transform>(car, f).localPosition.x).ToArray();

    /// <summary>
    /// The splash has a 0.5 s loading time. At 1.5 s the logo is caught mid-fade, with alpha
    /// between 0.35 and 0.65, and by the time Main is active the text, image and logo are all fully
    /// transparent.
    /// </summary>
    [Fact]
    public void J2_SplashFadesOutThenLoadsTheNextScene()
    {
        var r = Obj("Splash", active: false);
        var txt = Obj("T", r).AddComponent<TextMeshProUGUI>();
        var img = Obj("I", r).AddComponent<Image>();
        var logo = Obj("L", r).AddComponent<Image>();
        Add<HighlightManager>(r, "_nextSceneToLoad", "Main", "_loadingTime", 0.5f, "_logoTrigger", logo,
            "_fadingTxts", new List<TextMeshProUGUI> { txt }, "_fadingImgs", new List<Image> { img });
        r.SetActive(true);
        Host.RunFor(1.5f);
        Assert.InRange(logo.color.a, 0.35f, 0.65f);
        Assert.True(Host.RunUntil(() => Host.ActiveScene == "Main"));
        Assert.All(new Graphic[] { txt, img, logo }, g => Assert.Equal(0, g.color.a));
    }

    [Fact]
    public void J3_SceneChangeGoesThroughTheLoadingScreen()
    {
        var d = Launch("Main");
        var fade = Host.Get<Image>(d, "fadeImage");
        var load = Host.Get<GameObject>(d, "loadingSceneObject");
        var slider = Host.Get<Slider>(d, "loadingSlider");
        var flowers = new[] { "m_flowerLoading_1", "m_flowerLoading_2" }.Select(f => Host.Get<FlowerLoading>(d, f).GetComponent<Image>()).ToArray();
        // Preset to 0.5 so the trace shows the loading screen resetting the slider to 0.
        slider.value = 0.5f;
        var trace = new List<string>();
        string last = "";
        GameManager.Instance.SceneLoader("Quizz");
        Host.Frame();
        Assert.True(Host.RunUntil(() =>
        {
            // The key leaves out the fade alpha, so an entry is added only when the loading
            // object, the scene or the slider changes. The alpha at that moment is rounded to a
            // whole number. The expected trace: the fade goes opaque as the loading screen opens,
            // Quizz becomes active under it at alpha 0, the slider fills to 1, and the screen
            // closes with the fade near full before it fades out and goes inactive.
            var k = $"{load.activeSelf} {Host.ActiveScene} {slider.value}";
            if (k != last) trace.Add((last = k) + $" {fade.color.a:F0}");
            return !fade.gameObject.activeSelf;
        }));
        Assert.Equal(new[] { "False Main 0.5 0", "True Main 0 1", "True Quizz 0 0", "True Quizz 1 0", "False Quizz 1 1" }, trace);
        Assert.Equal(0, fade.color.a);
        // A flower gets a sprite and a position inside 50 to 750 by 50 to 550; after another 1.1 s
        // both flowers have faded out.
        var p = flowers[0].transform.localPosition;
        Assert.NotNull(flowers[0].sprite);
        Assert.InRange(p.x, 50, 750);
        Assert.InRange(p.y, 50, 550);
        Host.RunFor(1.1f);
        Assert.All(flowers, f => Assert.Equal(0, f.color.a));
    }

    [Fact]
    public void J4_ProgressSurvivesARestartAndResetDeletesIt()
    {
        var d = Launch("Main");
        // Fresh preferences read as 0.
        Assert.Equal(new[] { 0f, 0f }, new[] { d.firstTimeInApp, d.loadedContext });
        d.firstTimeInApp = 1;
        d.loadedContext = 2;
        GameManager.Instance.SceneLoader("Timbre");
        Go("Timbre");
        // Entering Timbre for the first time gives level 1.
        Assert.Equal(1, d.gameTimbreLevel);
        d.gameTimbreLevel = 3;
        GameManagerTimbre.Instance.SceneLoader("Main");

        // Host.Clear drops the whole world, yet after relaunching in Timbre the values set earlier
        // are expected back from saved preferences.
        Host.Clear();
        d = Launch("Timbre");
        Assert.Equal(3, d.gameTimbreLevel);
        GameManagerTimbre.Instance.SceneLoader("Main");
        Go("Main");
        Assert.Equal(new[] { 1f, 2f }, new[] { d.firstTimeInApp, d.loadedContext });
        // The reset button deletes all three keys.
        UIManager.Instance.OnClickResetBtn();
        Assert.DoesNotContain(new[] { "firstTimeInApp", "loadedContext", "gameTimbreLevel" }, PlayerPrefs.HasKey);
    }

    [Fact]
    public void J5_MainMenuPanelsIntroOutroAndQuit()
    {
        // With launchingApp true, the menu panel plays only its intro animation; Escape then opens
        // and closes the quit panel.
        var d = Launch("Main", true);
        var ui = UIManager.Instance;
        Assert.Equal(new[] { "MenuIntroAnimation" }, ui.myPanels[0].GetComponent<Animator>().playedStates);
        foreach (var open in new[] { true, false })
        {
            Host.PressKey(KeyCode.Escape);
            Host.Frame();
            Assert.Equal(open, ui.GetPanel("QuitPanel").activeSelf);
        }

        // Once firstTimeInApp is saved, a synchronous reload of Main skips the menu intro and
        // plays the game panel's intro instead. Instance is read again because the reload builds a
        // new UIManager.
        PlayerPrefs.SetFloat("firstTimeInApp", 1);
        d.LoadSceneSync("Main");
        Host.Frames(2);
        ui = UIManager.Instance;
        var game = ui.myPanels[0].transform.Find("UIBottomCenter").Find("GamePanel").GetComponent<Animator>();
        Assert.Empty(ui.myPanels[0].GetComponent<Animator>().playedStates);
        Assert.Equal(new[] { "JeuxIntroAnim" }, game.playedStates);
        ui.DoOutro();
        Assert.Equal("JeuOutroAnim", game.playedStates.Last());
        // Quit is expected to ask Host to quit the application.
        GameManager.Instance.Quit();
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void J6_DeployedMaskFillsTheCanvasThenOpensContexte()
    {
        var d = Launch("Main");
        var masks = MaskManager.Instance.myMasks;
        var m = masks[1].transform;
        var rt = (RectTransform)m;
        // Both masks take the 600 canvas height at launch.
        Assert.All(masks, x => Assert.Equal(600, ((RectTransform)x.transform).sizeDelta.y));
        var sprite = m.GetComponent<Image>();
        var btn = m.GetChild(3).GetComponent<Image>();
        var txt = m.GetChild(4).GetComponent<TextMeshProUGUI>();
        // Argument 2 deploys masks[1], which is moved to the last sibling so it draws over the
        // other mask.
        MaskManager.Instance.DeployMask(2);
        Assert.Same(m, m.parent.GetChild(m.parent.childCount - 1));
        Host.RunFor(1);
        // After 1 s the width is partway toward the 1000 canvas width.
        Assert.InRange(rt.sizeDelta.x, 350, 750);
        // Within 2 more seconds the sprite is cleared. After that the mask fills the canvas at x
        // 0, its background is centered, its button is opaque and its text is white.
        Assert.True(Host.RunUntil(() => sprite.sprite == null, 2));
        Assert.Equal(Color.white, txt.color);
        Assert.Equal(new Vector2(1000, 600), rt.sizeDelta);
        Assert.Equal(1, btn.color.a);
        Assert.Equal(0, m.GetChild(0).localPosition.x);
        Assert.Equal(0, m.localPosition.x);
        // Deploying also sets both flags to 1 and saves firstTimeInApp; then Contexte opens.
        Assert.Equal(new[] { 1f, 1f, 1f }, new[] { d.firstTimeInApp, d.loadedContext, PlayerPrefs.GetFloat("firstTimeInApp") });
        Assert.True(Host.RunUntil(() => Host.ActiveScene == "Contexte"));
    }

    [Fact]
    public void J7_CarouselStepsPageByPage()
    {
        var car = Carousel();
        var dots = Host.Get<Transform>(car, "_carousselIndicatorContainer");
        // The single base dot has been copied into four dots, one per page.
        Assert.Equal(new[] { "1", "2", "3", "4" }, Enumerable.Range(0, dots.childCount).Select(i => dots.GetChild(i).name));
        Assert.Equal(new[] { 0f, -150f }, Pos(car));
        // The left button is hidden on the first page.
        Assert.False(Host.Get<GameObject>(car, "_leftButton").activeSelf);
        car.MoveContentEvent(1);
        // 0.3 s covers three tween times of 0.1 s, which is enough for one step; page 1 reads
        // {-100, -50}.
        Host.RunFor(0.3f);
        Assert.Equal(new[] { -100f, -50f }, Pos(car));
        // Clicking the fourth dot moves from page 1 to page 3 one page at a time. The carousel
        // passes page 2 at {-200, 50} before ending at {-300, 150}.
        Host.Click(dots.GetChild(3).gameObject);
        Assert.True(Host.RunUntil(() => Pos(car)[0] == -200, 1));
        Assert.Equal(50f, Pos(car)[1]);
        Host.RunFor(0.3f);
        Assert.Equal(new[] { -300f, 150f }, Pos(car));
    }

    [Fact]
    public void CarouselRefusesStepsPastEitherEndAndKeepsTakingSteps()
    {
        var car = Carousel();
        // A step back from page 0 is refused.
        car.MoveContentEvent(-1);
        Host.RunFor(0.2f);
        Assert.Equal(new[] { 0f, -150f }, Pos(car));
        // A step of 4 from page 0 stops at the last page, index 3, and hides the right button.
        car.MoveContentEvent(4);
        Host.RunFor(0.6f);
        Assert.Equal(new[] { -300f, 150f }, Pos(car));
        Assert.False(Host.Get<GameObject>(car, "_rightButton").activeSelf);
        car.MoveContentEvent(-1);
        Host.RunFor(0.3f);
        Assert.Equal(new[] { -200f, 50f }, Pos(car));
        // Back three times while a step forward runs: the pages only go back.
        car.MoveContentEvent(-2);
        // A step of -2 from page 2 reaches page 0 before the mixed steps below.
        Host.RunFor(0.6f);
        car.MoveContentEvent(1);
        Host.Frame();
        for (int i = 0; i < 3; i++) car.MoveContentEvent(-1);
        Host.RunFor(0.6f);
        Assert.Equal(new[] { 0f, -150f }, Pos(car));
    }

    [Fact]
    public void PanelsOpenOneAtATimeNeverDuringAMaskAnimationAndUnknownNamesThrow()
    {
        // Built directly, without a launch, so no loading or intro runs first.
        Menu();
        Host.Frame();
        var ui = UIManager.Instance;
        // Toggles the quit panel and reports whether it is now open.
        bool Quit() { ui.OpenClosePanel("QuitPanel"); return ui.GetPanel("QuitPanel").activeSelf; }
        // While Credits is open, the quit panel does not open; once Credits is closed, the quit
        // panel opens and then closes.
        ui.OpenClosePanel("Credits");
        Assert.False(Quit());
        ui.OpenClosePanel("Credits");
        Assert.True(Quit());
        Assert.False(Quit());
        // The quit panel does not open during a mask deployment either, and an unknown name throws
        // with this message.
        MaskManager.Instance.DeployMask(1);
        Assert.False(Quit());
        Assert.Equal("There is no panel called Foo", Assert.Throws<System.Exception>(() => ui.OpenClosePanel("Foo")).Message);
    }

    [Fact]
    public void RandomFlowerSpriteNeverRepeatsTwiceRunning()
    {
        // Built without running frames; GetRandomSprite is called directly.
        var d = LaunchScene.Build("Main");
        Sprite last = null;
        // The first argument is read before the assignment, so each pick is compared with the one
        // before it.
        for (int i = 0; i < 50; i++) Assert.NotSame(last, last = d.GetRandomSprite());
        var list = Host.Get<List<Sprite>>(d, "m_listImageFlowers");
        // With one sprite left, the same sprite comes back twice in a row, so the no-repeat rule
        // gives way instead of failing.
        list.RemoveRange(1, 2);
        for (int i = 0; i < 2; i++) Assert.Same(list[0], d.GetRandomSprite());
    }
}
