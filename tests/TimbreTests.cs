/*
 * Timbre tests over a scene made by Build: one classic level with two instrument and player pairs,
 * a ghost level with two ghost players, a three-page level carousel, and the UI, sound and game
 * managers. Begin builds the scene and launches level 1. Drop drags an instrument onto a target,
 * and Round ends the intro and pairs both instruments, which the tests expect to lead into ghost
 * mode. J13 registers Build as the Timbre scene instead, so it runs through a scene launch and a
 * saved level.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TimbreTests : SceneTest
{
    GameManagerTimbre gm;
    UIManagerTimbre ui;
    /// <summary>
    /// Index i of ins, pls and gh belongs to the same pair.
    /// </summary>
    Instrument[] ins = new Instrument[2];
    InstrumentPlayer[] pls = new InstrumentPlayer[2];
    GhostInstrumentPlayer[] gh = new GhostInstrumentPlayer[2];
    Animator curtains, menu;
    Transform box, content;
    AudioSource intro;

    // Level 1 of two pairs, its ghost level, the UI with a three-page level carousel, the managers.
    void Build()
    {
        var root = Obj("Timbre", active: false);
        // O parents to the root unless another parent is given.
        GameObject O(string n, GameObject p = null, bool on = true) => Obj(n, p ?? root, on);
        Image Img(GameObject p) => Add<Image>(O("Img", p));
        // Three images, each with its own new sprite, used as background lists.
        List<Image> Imgs(GameObject p) => Sprites(3).Select(s => { var im = Img(p); im.sprite = s; return im; }).ToList();
        var lvl = O("Level1", on: false);
        var askers = O("Askers", lvl);
        var answ = O("Answerers", lvl);
        var glvl = O("Ghost1", on: false);
        for (int i = 0; i < 2; i++)
        {
            var g = O("Ghost", glvl);
            g.AddComponent<AudioSource>();
            gh[i] = Add<GhostInstrumentPlayer>(g, "activationBtn", Img(g).gameObject, "maskImg", Img(g), "backgrounds", Imgs(g));
            var p = O("Player", askers);
            var head = O("Head", p);
            // The head at y 50 is where a paired instrument ends up, as J11 checks.
            head.transform.localPosition = new Vector3(0, 50);
            // attorney links the player to the ghost with the same index, which ghost mode fills
            // from the paired instrument.
            var pl = pls[i] = Add<InstrumentPlayer>(p, "playerAudioSource", p.AddComponent<AudioSource>(), "headPoint", head, "attorney", g, "maskedBackground", Imgs(p));
            p.AddComponent<InstrumentPlayerEventTriggerer>();
            p.AddComponent<Button>().onClick.AddListener(pl.PlayClip);
            var n = O("Instrument", answ);
            n.AddComponent<Image>();
            // Each instrument carries the clips, the three-sprite sheet and the two faces that its
            // player and ghost are expected to take over.
            ins[i] = Add<Instrument>(n, "instrumentAudioSource", n.AddComponent<AudioSource>(), "instrumentClip", Clip(1), "playerClip", Clip(1),
                "completionClip", Clip(.2f), "SpriteSheet", Sprites(3), "imgsComp", new List<Image> { Img(n) }, "attorneyFaces", Sprites(2), "attorneyClip", Clip(5));
            n.AddComponent<InstrumentEventTriggerer>();
        }
        Add<LevelManagerTimbre>(lvl, "levelInstrument", ins.ToList(), "levelInstrumentPlayer", pls.ToList(), "answererTransformParent", answ.transform);
        Add<LevelManagerTimbre>(glvl, "levelInstrumentPlayerM2", gh.ToList());

        var sel = O("Levels");
        content = Add<GridLayoutGroup>(O("Content", sel)).transform;
        var dots = Add<GridLayoutGroup>(O("Dots", sel)).gameObject;
        var btns = new List<Button>();
        // Three pages and three level buttons; only the first one launches a level, level 1.
        for (int k = 0; k < 3; k++) { O("Page", content.gameObject); btns.Add(Add<Button>(O("Lvl", sel))); }
        btns[0].onClick.AddListener(() => gm.GameLauncher(1));
        Add<MaskCaroussel>(sel, "_contentTransform", content, "_tweenTime", .1f, "_leftButton", O("L", sel), "_rightButton", O("R", sel),
            "_carousselIndicatorContainer", dots.transform, "_baseIndicatorButton", O("1", dots).transform, "_knobIndicator", O("Knob", sel).transform);
        var instruMenu = O("Menu");
        instruMenu.AddComponent<ScrollRect>();
        menu = instruMenu.AddComponent<Animator>();
        box = O("Box", instruMenu).transform;
        curtains = Add<Animator>(O("Curtains"));
        ui = Add<UIManagerTimbre>(O("UI"), "instruMenu", instruMenu, "UIContainer", O("Drag"), "MenuBtn", O("MenuBtn"), "LevelBtn", O("LevelBtn"),
            "levelSelector", sel, "classicTimbreElements", O("Classic"), "ghostModeTimbreElements", O("GhostUI", on: false),
            "tutorialPanel", O("Tuto", on: false), "levelsBtns", btns, "_instruBox", box.gameObject, "_prefabInstruContainer", Obj("Container"), "_curtainsAnimator", curtains);
        Add<SoundManagerTimbre>(O("Sound"));
        intro = Add<AudioSource>(O("Intro"));
        intro.clip = Clip(.3f);
        // maxLevels 3 matches the three level buttons; J13 lowers it.
        gm = Add<GameManagerTimbre>(O("GM"), "lvlObjList", new List<GameObject> { lvl }, "lvlObjListM2", new List<GameObject> { glvl },
            "endingScreen", O("End", on: false), "nxtLvlTxt", Add<Text>(O("Txt")), "audioManager", Add<AudioSource>(O("Audio")), "maxLevels", 3);
        root.SetActive(true);
    }

    static List<Sprite> Sprites(int k) => Enumerable.Range(0, k).Select(_ => new Sprite()).ToList();

    /// <summary>
    /// Presses at the origin, drags to (300, 200) and enters the target; with leave set, the
    /// pointer exits the target before release.
    /// </summary>
    static void Drop(Instrument i, GameObject onto, bool leave = false)
    {
        Input.mousePosition = Vector3.zero;
        Host.Send(i.gameObject, Pointer.Down);
        Host.Send(i.gameObject, Pointer.BeginDrag);
        Input.mousePosition = new Vector3(300, 200);
        Host.Send(i.gameObject, Pointer.Drag);
        Host.Send(onto, Pointer.Enter);
        if (leave) Host.Send(onto, Pointer.Exit);
        Host.Send(i.gameObject, Pointer.Up);
    }

    void Launch()
    {
        Host.Click(ui.levelsBtns[0].gameObject);
        Host.Frame();
    }

    void Begin()
    {
        Build();
        Host.Frame();
        Launch();
    }

    // A launched level 1 played to the ghost mode.
    void Round()
    {
        gm.EndIntro(intro.gameObject);
        foreach (var i in ins)
        {
            Drop(i, i.pairedPlayer);
            // Each drop is followed by a wait until nothing is dragged, so the next drag is not
            // refused while the completion runs.
            Assert.True(Host.RunUntil(() => gm.draggedObject == null));
        }
    }

    /// <summary>
    /// The Instrument paired with a player.
    /// </summary>
    Instrument Own(InstrumentPlayer p) => p.pairedInstrument.GetComponent<Instrument>();

    /// <summary>
    /// Local positions of both ghosts' activation buttons, compared before and after a wait.
    /// </summary>
    List<Vector3> Btns() => gh.Select(g => g.activationBtn.transform.localPosition).ToList();

    // Whether a ghost's activation button moves (shakes) within the time given.
    bool Moves(float seconds)
    {
        var at = Btns();
        return Host.RunUntil(() => !Btns().SequenceEqual(at), seconds);
    }

    [Fact]
    public void J11_ClassicRoundPairsInstrumentsWithTheirPlayers()
    {
        Begin();
        foreach (var p in pls)
        {
            // Launching pairs each player with its own instrument, gives the player the
            // instrument's player clip, and puts the instrument in a container inside the box.
            Assert.Same(p.gameObject, Own(p).pairedPlayer);
            Assert.Same(Own(p).playerClip, p.playerAudioSource.clip);
            Assert.Same(box, Own(p).transform.parent.parent);
        }
        Assert.Contains("OpenCurtains", curtains.playedStates);
        Assert.True(gm.isIntro);
        // During the intro the players rotate. Once EndIntro ends a playing intro, the rotation
        // stays fixed and the menu enters.
        Host.Frames(5);
        float z = pls[0].transform.localEulerAngles.z;
        Assert.True(z > 0, "players wiggle");
        intro.Play();
        gm.EndIntro(intro.gameObject);
        Host.Frames(3);
        Assert.Equal(z, pls[0].transform.localEulerAngles.z);
        Assert.True(Host.RunUntil(() => menu.playedStates.Contains("TimbreMenuEnterAnim")));
        Assert.False(gm.isIntro);

        Host.Click(pls[0].gameObject);
        Assert.True(pls[0].playerAudioSource.isPlaying);

        // Dropping on the other player sends the instrument back to its home slot at the local
        // origin. A press and release without moving leaves it there with its images raycastable.
        var a = Own(pls[0]);
        var home = a.transform.parent;
        Drop(a, pls[1].gameObject);
        Assert.True(Host.RunUntil(() => gm.draggedObject == null));
        Assert.Same(home, a.transform.parent);
        Assert.Equal(Vector3.zero, a.transform.localPosition);
        foreach (var e in new[] { Pointer.Down, Pointer.BeginDrag, Pointer.Up }) Host.Send(a.gameObject, e);
        Assert.True(a.transform.parent == home && a.imgsComp.All(i => i.raycastTarget));

        // The right drop plays the completion clip on the player, shows the instrument's sprites
        // in the player's backgrounds and disables both triggerers; 0.35 s later the instrument
        // sits at the player's head.
        Drop(a, pls[0].gameObject);
        Assert.Same(a.completionClip, pls[0].playerAudioSource.clip);
        Assert.True(pls[0].playerAudioSource.isPlaying);
        Assert.Equal(a.SpriteSheet, pls[0].maskedBackground.Select(m => m.sprite));
        Assert.False(a.GetComponent<InstrumentEventTriggerer>().enabled || pls[0].GetComponent<InstrumentPlayerEventTriggerer>().enabled);
        Host.RunFor(.35f);
        Assert.Equal(pls[0].headPoint.transform.position, a.transform.position);
        Assert.False(gm.endingScreen.activeSelf);
        // The ending screen shows right after the second pair is dropped.
        Drop(Own(pls[1]), pls[1].gameObject);
        Assert.True(gm.endingScreen.activeSelf);
    }

    [Fact]
    public void J12_GhostModeTakesThePairsAndPlaysTogether()
    {
        Begin();
        Round();
        // After both pairs, the ghost elements and the tutorial show, the classic elements hide
        // and the box is emptied.
        Assert.True(ui.ghostModeTimbreElements.activeSelf && ui.tutorialPanel.activeSelf);
        Assert.False(ui.classicTimbreElements.activeSelf || gm.endingScreen.activeSelf);
        Assert.Equal(0, box.childCount);
        foreach (var p in pls)
        {
            // Each ghost takes its instrument's attorney clip, first face and sprite sheet, starts
            // muted, and shows its images at alpha 0.3.
            var g = p.attorney.GetComponent<GhostInstrumentPlayer>();
            Assert.Same(Own(p).attorneyClip, g.audioSource.clip);
            Assert.Same(Own(p).attorneyFaces[0], g.activationBtn.GetComponent<Image>().sprite);
            Assert.Equal(Own(p).SpriteSheet, g.backgrounds.Select(b => b.sprite));
            Assert.Equal(0, g.audioSource.volume);
            Assert.All(g.backgrounds.Append(g.maskImg), im => Assert.Equal(.3f, im.color.a));
        }
        // Muted ghosts shake their buttons within 5 s.
        Assert.True(Moves(5));

        var h = Add<HandlerBehaviour>(Obj("Handler"));
        // The handler plays all ghosts looped together. Pausing stops both at the same time t, and
        // playing again resumes from t.
        h.Play();
        Assert.All(gh, g => Assert.True(g.audioSource.isPlaying && g.audioSource.loop));
        Host.RunFor(.2f);
        h.Pause();
        float t = gh[0].audioSource.time;
        Assert.True(t > 0);
        Assert.All(gh, g => Assert.False(g.audioSource.isPlaying));
        Assert.Equal(t, gh[1].audioSource.time);
        Host.Frames(3);
        h.Play();
        Assert.True(gh[1].audioSource.isPlaying);
        Assert.Equal(t, gh[1].audioSource.time);

        // Switching ghost 0 on unmutes it, makes its images opaque and shows the second button
        // sprite, while ghost 1 stays muted. After that the buttons stop shaking for at least 1.5
        // s.
        gh[0].SwitchState(true);
        Assert.Equal(1, gh[0].audioSource.volume);
        Assert.All(gh[0].backgrounds.Append(gh[0].maskImg), im => Assert.Equal(1, im.color.a));
        Assert.Same(gh[0].activationBtnSprites[1], gh[0].activationBtn.GetComponent<Image>().sprite);
        Assert.Equal(0, gh[1].audioSource.volume);
        Host.RunFor(1.1f);
        Assert.False(Moves(1.5f));
        // Switching ghost 0 off mutes it and restores alpha 0.3 and the first sprite.
        gh[0].SwitchState(false);
        Assert.Equal(0, gh[0].audioSource.volume);
        Assert.Equal(.3f, gh[0].maskImg.color.a);
        Assert.Same(gh[0].activationBtnSprites[0], gh[0].activationBtn.GetComponent<Image>().sprite);
    }

    [Fact]
    public void J13_BothReturnToTheLevelsAndDoneSavesTheNextLevel()
    {
        // The scene is built by the launch, so the test waits until Build has assigned gm.
        Host.RegisterScene("Timbre", Build);
        var datas = LaunchScene.Build("Timbre");
        Assert.True(Host.RunUntil(() => gm != null));
        Host.Frame();
        // The initial background sprites, which each launch is expected to restore.
        var scene = pls.Select(p => p.maskedBackground.Select(m => m.sprite).ToList()).ToList();
        for (int done = 0; done < 2; done++)
        {
            // Pass 0 runs with maxLevels 2 and pass 1 with maxLevels 1; the text is empty on pass
            // 0 and "!!!" on pass 1.
            Host.Set(gm, "maxLevels", 2 - done);
            Launch();
            Assert.Equal(scene, pls.Select(p => p.maskedBackground.Select(m => m.sprite).ToList()));
            Round();
            Assert.Equal(done == 1 ? "!!!" : string.Empty, gm.nxtLvlTxt.text);
            SoundManagerTimbre.Instance.ResumeMusic();
            // With false, the saved level stays 1. With true, it becomes 2 in GlobalDatas and
            // PlayerPrefs, the second level button turns interactable, and after 0.3 s the
            // carousel content sits one page over at x -100.
            gm.ResetAndStart(done == 1);
            // Either way, the selector and the menu button show, the level button and the ghost
            // elements hide, the curtains close and the ghosts stop.
            Assert.True(ui.levelSelector.activeSelf && ui.MenuBtn.activeSelf);
            Assert.False(ui.LevelBtn.activeSelf || ui.ghostModeTimbreElements.activeSelf);
            Assert.Equal("CloseCurtains", curtains.playedStates.Last());
            Assert.All(gh, g => Assert.False(g.audioSource.isPlaying));
            Assert.Equal(1 + done, datas.gameTimbreLevel);
            Assert.Equal(1 + done, PlayerPrefs.GetFloat("gameTimbreLevel", 1));
            Assert.Equal(new[] { true, done == 1, false }, ui.levelsBtns.Select(b => b.interactable));
            Host.RunFor(.3f);
            Assert.Equal(-100 * done, content.localPosition.x);
        }
    }

    [Fact]
    public void DropRules_LeavingItsPlayerBouncesBack_NoPickUpDuringACompletion()
    {
        Begin();
        var (a, b) = (ins[0], ins[1]);
        var home = b.transform.parent;
        // Leaving the player before release bounces the instrument back, but it stays among the
        // selected instruments.
        Drop(a, a.pairedPlayer, leave: true);
        Assert.True(Host.RunUntil(() => gm.draggedObject == null));
        Assert.Contains(a.gameObject, gm.selectedInstruments);
        // While a's completion runs, b cannot be picked up: a is still the dragged object and b
        // stays home.
        Drop(a, a.pairedPlayer);
        Drop(b, b.pairedPlayer);
        Assert.Same(a.gameObject, gm.draggedObject);
        Assert.Same(home, b.transform.parent);
    }
}
