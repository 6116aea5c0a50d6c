/*
 * Tests the context scene, which holds three swipeable pages of sound players. Scene builds a
 * 2048×1200 canvas with a game manager, a pages container, a sound menu, a UI manager with arrows,
 * page names and a title, and a popin. Each page has three background layers, a tinted head and a
 * grid holding one player. Tests drive it through Host frames, clicks, mouse releases and scene
 * loads. They read the result through the Instance singletons of UIManagerContexte and
 * ContextPageManager and through Popin.instance. xUnit disposes the class after each test, so the
 * Random generator swapped by one test is reset before the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ContextTests : SceneTest, IDisposable
{
    // Random.Range(int) giving its minimum makes every Reminder shake each frame.
    class Zero : System.Random { public override int Next(int a, int b) => a; }
    /// <summary>
    /// Private static generator field of UnityEngine.Random, read by reflection; J9 sets it to Zero
    /// and Dispose replaces it with a fresh System.Random.
    /// </summary>
    static readonly FieldInfo Gen = typeof(UnityEngine.Random).GetField("generator", BindingFlags.NonPublic | BindingFlags.Static);
    public void Dispose() => Gen.SetValue(null, new System.Random());

    /// <summary>
    /// Builds the scene inactive and activates it last, so every component wakes with its fields
    /// set. grid enables the container's GridLayoutGroup, which a test expects to fail with an
    /// exception naming GRID.
    /// </summary>
    static void Scene(bool grid = false)
    {
        var root = Obj("Canvas", active: false);
        ((RectTransform)root.transform).sizeDelta = new Vector2(2048, 1200);
        Add<GameManagerContexte>(Obj("GM", root));
        var cont = Obj("Pages", root);
        var g = cont.AddComponent<GridLayoutGroup>();
        (g.cellSize, g.enabled) = (new Vector2(2048, 1200), grid);
        var cpm = Add<ContextPageManager>(cont, "selector", Obj("Selector", root, false));
        for (int i = 0; i < 3; i++)
        {
            var page = Obj("Page", cont);
            for (int l = 1; l < 4; l++) Obj("BackgroundLayer" + l, page);
            var head = Obj("Head", page);
            Obj("A", head);
            // Head tints differ per page. Page 2 gets (0.5, 0.5, 0.25, 0.5), and J8 finds it on
            // the title background with alpha 1 once Montagne is open.
            Obj("C", Obj("B", head)).AddComponent<Image>().color = new Color(i / 4f, .5f, .25f, .5f);
            var cell = Obj("Grid", page);
            // Registering each page's grid and size fitter lets the manager switch them; J9
            // expects them all disabled while a player plays.
            cpm.GridLayouts.Add(cell.AddComponent<GridLayoutGroup>());
            cpm.SizeFilters.Add(cell.AddComponent<ContentSizeFitter>());
            var p = Obj("Player", cell);
            p.AddComponent<Image>().sprite = new Sprite();
            p.AddComponent<Button>();
            p.AddComponent<AudioSource>();
            // Clips last 1, 0.65 and 0.3 s for pages 0 to 2, and Texte0 to Texte2 are the texts
            // the popin shows for them.
            Add<SoundPlayer>(p, "m_playingSprite", new Sprite(), "m_soundPlayerClip", Clip(1 - i * .35f), "musicText", "Texte" + i);
            cpm.contextPages.Add(page);
        }
        Obj("BackgroundSoundSelection", root);
        var menu = Obj("Menu", root);
        Add<SoundSelectionMenu>(menu, "scrollContent", Obj("Scroll", menu));
        Add<UIManagerContexte>(Obj("UI", root), "m_generalCanvas", root, "m_pagesContainer", cont,
            "m_leftArrow", Obj("Left", root), "m_rightArrow", Obj("Right", root),
            "m_pagesNames", new List<string> { "Foret", "Ville", "Montagne" },
            "m_TitleTxt", Obj("Title", root).AddComponent<TextMeshProUGUI>(), "m_TitleBG", Obj("TitleBG", root).AddComponent<Image>());
        var pop = Obj("Popin", root);
        Obj("Text", pop).AddComponent<TextMeshProUGUI>();
        pop.AddComponent<Popin>();
        root.SetActive(true);
    }

    static Vector2 Size(string name) => ((RectTransform)GameObject.Find(name).transform).sizeDelta;
    static T Ui<T>(string field) => Host.Get<T>(UIManagerContexte.Instance, field);
    static bool Arrow(string side) => Ui<GameObject>("m_" + side + "Arrow").activeSelf;
    static AudioSource Src(SoundPlayer p) => p.GetComponent<AudioSource>();
    static TextMeshProUGUI PopText => Popin.instance.transform.GetChild(0).GetComponent<TextMeshProUGUI>();

    [Fact]
    public void J8_PagesOpenAtTheSavedContextSwitchAndLoadTheSceneAsked()
    {
        Host.RegisterScene("Contexte", () => Scene());
        LaunchScene.Build("Contexte").loadedContext = 2;
        Assert.True(Host.RunUntil(() => Host.ActiveScene == "Contexte"));
        Host.Frames(3);
        var title = Ui<TextMeshProUGUI>("m_TitleTxt");
        // Three frames in, the title is still being written: a prefix of Montagne, shorter than
        // its 8 letters.
        Assert.True(title.text.Length < 8 && "Montagne".StartsWith(title.text));
        Host.Frames(40);
        var cpm = ContextPageManager.Instance;
        // With page 2 open the container sits at x = -1; with page 1 open it sits at 2047.
        Assert.Equal(-1f, cpm.transform.localPosition.x);
        Assert.Equal("Montagne", title.text);
        Assert.Equal(new Color(.5f, .5f, .25f), Ui<Image>("m_TitleBG").color);
        Assert.False(Arrow("right"));
        Assert.True(Arrow("left"));
        Assert.Equal(new Vector2(100, 1120), Size("Menu"));
        Assert.Equal(new Vector2(100, 1200), Size("BackgroundSoundSelection"));
        // DOKill returns how many tweens it stopped. Each of page 0's three background layers has
        // one running; its Head has none.
        Assert.Equal(new[] { 1, 1, 1, 0 }, Enumerable.Range(0, 4).Select(i => cpm.contextPages[0].transform.GetChild(i).DOKill()));

        var p = cpm._soundPlayers[0];
        Host.Click(p.gameObject);
        UIManagerContexte.Instance.SwitchCard(false);
        Assert.False(Src(p).isPlaying);
        Host.RunFor(1.6f);
        Assert.Equal(2047f, cpm.transform.localPosition.x);
        Assert.Equal("Ville", title.text);
        Assert.True(Arrow("right") && Arrow("left"));
        // SwitchCard(false) steps one page down, from Montagne to Ville and then to Foret, where
        // the left arrow hides.
        UIManagerContexte.Instance.SwitchCard(false);
        Assert.False(Arrow("left"));

        GameManagerContexte.Instance.SceneLoader("Quizz");
        Assert.True(Host.RunUntil(() => Host.ActiveScene == "Quizz"));
    }

    [Fact]
    public void ContextAwake_WithoutGlobalDatasPageOneOpens_AnEnabledPagesGridThrows()
    {
        Scene();
        Host.Frame();
        Assert.Equal(2047f, ContextPageManager.Instance.transform.localPosition.x);
        GameManagerContexte.Instance.SceneLoader("Quizz");
        Host.Frame();
        // Built directly, without LaunchScene, the scene opens page 1, and one frame after
        // SceneLoader no scene is active.
        Assert.Equal("", Host.ActiveScene);
        Host.Clear();
        Assert.Contains("GRID", Assert.Throws<Exception>(() => Scene(true)).Message);
    }

    [Fact]
    public void J9_ClickingAPlayerPlaysItAndShowsItsTextUntilASecondClick()
    {
        // With the minimum always drawn, every idle player starts shake tweens each frame (see
        // Zero).
        Gen.SetValue(null, new Zero());
        Scene();
        Host.Frames(2);
        var cpm = ContextPageManager.Instance;
        var ps = cpm._soundPlayers;
        var (p, pop) = (ps[0], Popin.instance.transform);
        var image = p.GetComponent<Image>();
        var idle = image.sprite;
        Host.Click(p.gameObject);
        // Killing the tweens begun up to the click means any found later started while the player
        // was playing; none are expected until the second click stops it.
        ps.ForEach(x => x.transform.DOKill());
        Host.Frames(35);
        Assert.True(Src(p).isPlaying);
        Assert.Same(Host.Get<Sprite>(p, "m_playingSprite"), image.sprite);
        Assert.Equal(1f, pop.localScale.x);
        Assert.Equal("Texte0", PopText.text);
        Assert.True(cpm.selector.activeSelf);
        Assert.Equal(p.transform.position, cpm.selector.transform.position);
        Assert.DoesNotContain(true, cpm.GridLayouts.Select(l => l.enabled).Concat(cpm.SizeFilters.Select(f => f.enabled)));
        Assert.All(ps, x => Assert.Equal(0, x.transform.DOKill()));

        Host.Click(p.gameObject);
        Host.Frames(35);
        Assert.False(Src(p).isPlaying);
        Assert.Same(idle, image.sprite);
        Assert.Equal(0f, pop.localScale.x);
        Assert.Equal("", PopText.text);
        Assert.False(cpm.selector.activeSelf);
        Assert.All(ps, x => Assert.NotEqual(0, x.transform.DOKill()));
    }

    [Fact]
    public void OnePlayerAtATime_LateReleaseStops_EndedClipResets()
    {
        Scene();
        Host.Frames(2);
        var cpm = ContextPageManager.Instance;
        var (a, b) = (cpm._soundPlayers[0], cpm._soundPlayers[2]);
        Host.Click(a.gameObject);
        // Clicking b while a plays stops a at once. The popin and selector move to b within 9
        // frames.
        Host.Click(b.gameObject);
        Host.Frames(9);
        Assert.False(Src(a).isPlaying);
        Assert.True(Popin.instance.transform.localScale.x > 0);
        Assert.Equal("Texte2", PopText.text);
        Assert.Same(b.transform.parent, cpm.selector.transform.parent);
        // b's source is playing one frame after a release, and the next release stops it.
        Host.ReleaseMouse();
        Host.Frame();
        Assert.True(Src(b).isPlaying);
        Host.ReleaseMouse();
        Host.Frame();
        Assert.False(Src(b).isPlaying);

        Host.Click(b.gameObject);
        // b's clip lasts 0.3 s, so after 0.5 s it has ended: the popin text is cleared and the
        // selector hidden. A further click plays it again with no frame in between.
        Host.RunFor(.5f);
        Assert.Equal("", PopText.text);
        Assert.False(cpm.selector.activeSelf);
        Host.Click(b.gameObject);
        Assert.True(Src(b).isPlaying);
    }
}
