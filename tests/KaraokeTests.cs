/*
 * Tests the karaoke scene: song choice, playback, pause, countdowns, lyrics, intro pages,
 * recording, listen-back and saving a mix. Scene puts every manager on one root, alongside the
 * choice and game panels, singer containers, shadows, a three-page intro and two subtitle tracks.
 * It adds two generated songs and curtain clips of 0.3 s. Launch also picks the first song. Tests
 * drive the scene with Host frames, clicks, pointer events and fake microphone samples. They read
 * state through each manager's Instance and through private fields fetched by name with Host.Get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Karaoke;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class KaraokeTests : SceneTest
{
    static GameManagerKaraoke Gm => GameManagerKaraoke.Instance;
    static AudioManager Am => AudioManager.Instance;
    static UIManagerKaraoke Ui => UIManagerKaraoke.Instance;
    static AudioRecorder Rec => AudioRecorder.Instance;
    /// <summary>
    /// True while either replay source, the song part or the microphone take, is playing.
    /// </summary>
    static bool Replaying => Am.audioSourceSongReplay.isPlaying || Am.audioSourceRecordReplay.isPlaying;
    static T G<T>(object o, string field) => Host.Get<T>(o, field);
    static T New<T>(GameObject parent, string name = "") where T : Component => Obj(name, parent).AddComponent<T>();
    static RectTransform Rt(GameObject parent) => (RectTransform)Obj("", parent).transform;
    /// <summary>
    /// Start times in milliseconds of the given lyric lines, in order.
    /// </summary>
    static long[] Starts(IEnumerable<LineObject> lines) => lines.Select(l => l.StartMilli).ToArray();

    static object Swap(GameObject parent)
    {
        // The ButtonSwapSprite is created by reflection from the assembly that holds Singer, with
        // a fresh Image as its ButtonImage and no sprites set.
        var swap = Activator.CreateInstance(typeof(Singer).Assembly.GetType("Assets.Scripts.Karaoke.UtilsLib+ButtonSwapSprite"));
        Host.Set(swap, "ButtonImage", New<Image>(parent));
        return swap;
    }

    // Managers and curtains (0.3 s) on one object, song buttons in ChoicePanel, the stage in GamePanel.
    static void Scene(float songSeconds = 2.2f)
    {
        var r = Obj("Karaoke", active: false);
        var choice = Obj("ChoicePanel", r);
        var game = Obj("GamePanel", r);
        var singers = Obj("", game);
        var shadows = Obj("", game);
        var pages = Obj("", Obj("Intro", r, false));
        var count = Obj("", game);
        var ja = Obj("JA", r);
        var jaAnim = ja.AddComponent<Animation>();
        jaAnim.AddClip(new AnimationClip { length = 0.2f }, "JA");
        var curtains = r.AddComponent<Animation>();
        var subs = new List<TextSubtitle>();
        var songs = new List<AudioClip>();
        // Only the first intro page starts active; J16 expects 100, then 010, then 001, then the
        // intro closed.
        for (int i = 0; i < 3; i++) Obj("", pages, i == 0);
        for (int i = 1; i <= 2; i++)
        {
            var t = Obj("", game);
            subs.Add(Add<TextSubtitle>(t, "maskContainerRT", Rt(t), "coloredMask", Rt(t), "normalMask", Rt(t), "backgroundRectTransform", Rt(t),
                "progressPreviewContainer", Rt(t), "coloredText", New<TextMeshProUGUI>(t), "normalText", New<TextMeshProUGUI>(t), "previewUpperImage", New<Image>(t)));
            var song = Clip(songSeconds, 44100);
            // Each 44100 Hz song holds a ramp from 0 up to just under 1, so every sample is
            // distinct. That lets J17 match the replay to the song at startSample exactly.
            song.SetData(Enumerable.Range(0, song.samples).Select(s => (float)s / song.samples).ToArray(), 0);
            songs.Add(song);
            Obj("SingerContainerSong" + i, singers);
            New<Image>(shadows, "SingerShadowSong" + i);
            var clip = new AnimationClip { length = 0.3f };
            // Each curtain clip fires OnEndCurtainsAnimation at 0 s and again at its end, 0.3 s.
            foreach (float at in new[] { 0f, 0.3f }) clip.events.Add(new AnimationEvent { time = at, functionName = "OnEndCurtainsAnimation" });
            curtains.AddClip(clip, "OpenCurtainsSong" + i);
        }
        // The lyrics load from Lyrics. J14 finds line starts of 1500, 2700 and 3900 ms for
        // Chanson1 and 2000 and 3200 ms for Chanson2.
        Add<KaraokerLoader>(r, "xmlFileName", "Lyrics");
        var gm = Add<GameManagerKaraoke>(r, "_allPanels", new List<GameObject> { choice, game }, "PopUpListenBackAnimation", New<Animation>(r),
            "ReplayButton", Swap(r), "m_exitConfirmation", Obj("", r, false), "m_exitConfirmationAnimator", New<Animator>(r), "m_clickProtectionScreen", Obj("", r, false));
        Add<AudioManager>(r, "_allSongs", songs, "audioSourceSong", r.AddComponent<AudioSource>(), "audioSourceSongReplay", r.AddComponent<AudioSource>(),
            "audioSourceRecordReplay", r.AddComponent<AudioSource>(), "fadeSongDuration", 0.1f, "_playerSlider", New<Slider>(r));
        // Lines appear 500 ms before their start, after a countdown of 1 s.
        Add<KaraokePlayer>(r, "previewTime", 500f, "countdownSettedTime", 1, "countdownLyricsContainer", count, "countdownText", New<TextMeshProUGUI>(count),
            "textSubtitle0", subs[0], "textSubtitle1", subs[1], "allSongName", new List<string> { "Chanson1", "Chanson2" });
        Add<UIManagerKaraoke>(r, "popinIntro", pages.transform, "singersContainer", singers.transform, "singersShadowContainer", shadows.transform,
            "curtainsAnimation", curtains, "leftCurtainRT", Rt(r), "rightCurtainRT", Rt(r), "_timeSong", New<TextMeshProUGUI>(r), "RecordButton", Swap(r),
            "recordButtonJA", jaAnim, "imageJA", ja.AddComponent<Image>(), "PlayButton", Swap(r), "resetButton", New<Button>(r));
        Add<AudioRecorder>(r);
        // Both buttons call the same LaunchKaraokeGame; J14 shows that button n picks song n.
        for (int i = 1; i <= 2; i++) New<Button>(choice, "SongButton" + i).onClick.AddListener(gm.LaunchKaraokeGame);
        r.SetActive(true);
    }

    static void Launch(float songSeconds = 2.2f)
    {
        // One frame lets the managers start before the click, and one after lets the launch
        // settle.
        Scene(songSeconds);
        Host.Frame();
        Host.Click(GameObject.Find("SongButton1"));
        Host.Frame();
    }

    // Records for a while once the curtains are open, stops, and waits for them to close; the presses made
    // while the curtains open must be ignored.
    static void Record(float seconds)
    {
        Rec.ManageRecording();
        Host.Frame();
        Rec.ManageRecording();
        Gm.PlayPauseKaraoke();
        Assert.True(Rec.isRecording && Gm.currentGameState == GameState.Playing);
        Assert.True(Host.RunUntil(() => !Ui.isCurtainsAnimationPlaying));
        Host.RunFor(seconds);
        Rec.ManageRecording();
        Assert.True(Host.RunUntil(() => !Ui.isCurtainsAnimationPlaying));
    }

    [Fact]
    public void J14_SongChoiceSetsUpTheSongAndShowsTheGamePanel()
    {
        Host.RegisterScene("Karaoke", () => Scene());
        var datas = LaunchScene.Build("Karaoke");
        Assert.True(Host.RunUntil(() => Host.ActiveScene == "Karaoke"));
        Host.Frame();
        var songs = KaraokerLoader.Instance._allSongsDictionary;
        Assert.Equal(new[] { "Chanson1", "Chanson2" }, songs.Keys);
        Assert.Equal(new long[] { 1500, 2700, 3900 }, Starts(songs["Chanson1"]));
        Assert.Equal(new long[] { 2000, 3200 }, Starts(songs["Chanson2"]));
        for (int n = 1; n <= 2; n++)
        {
            Host.Click(GameObject.Find("SongButton" + n));
            Assert.Same(G<List<AudioClip>>(Am, "_allSongs")[n - 1], Am.audioSourceSong.clip);
            Assert.True(GameObject.Find("SingerContainerSong" + n) != null && GameObject.Find("SingerContainerSong" + (3 - n)) == null);
            // The chosen singer's shadow is set to alpha 0.66.
            Assert.Equal(0.66f, GameObject.Find("SingerShadowSong" + n).GetComponent<Image>().color.a, 4);
            Assert.Equal("OpenCurtainsSong" + n, G<string>(Ui, "currentCurtainAnim"));
            Assert.True(GameObject.Find("JA") != null && G<Animation>(Ui, "recordButtonJA").isPlaying);
            for (int s = 0; s < 2; s++)
                Assert.Equal(Starts(songs["Chanson" + n].Where((l, i) => i % 2 == s)), Starts(G<TextSubtitle>(KaraokePlayer.Instance, "textSubtitle" + s).listLineObject));
            Assert.True(GameObject.Find("GamePanel") != null && GameObject.Find("ChoicePanel") == null);
            // The intro shows on the first launch, not once the previous scene is "Karaoke".
            Assert.Equal(n == 1, GameObject.Find("Intro") != null);
            // Hiding the intro again lets the next round check whether the launch reopens it.
            Ui.popinIntro.parent.gameObject.SetActive(false);
            datas.previousScene = "Karaoke";
            Gm.ExitKaraoke();
        }
        // The record button's animation, launched twice, stops when a recording starts.
        Rec.ManageRecording();
        Host.Frames(3);
        Assert.True(GameObject.Find("JA") == null);
    }

    [Fact]
    public void J15_PlayPauseResumeSongEndAndExit()
    {
        Launch();
        var sub = G<TextSubtitle>(KaraokePlayer.Instance, "textSubtitle0");
        var text = G<TextMeshProUGUI>(sub, "normalText");
        var fill = G<Image>(sub, "previewUpperImage");
        var mask = G<RectTransform>(sub, "coloredMask");
        var count = G<TextMeshProUGUI>(KaraokePlayer.Instance, "countdownText");
        var time = G<TextMeshProUGUI>(Ui, "_timeSong");
        var slider = G<Slider>(Am, "_playerSlider");
        var song = Am.audioSourceSong;
        long Ms() => Am.songStopWatch.ElapsedMilliseconds;

        Gm.PlayPauseKaraoke();
        Host.RunFor(0.2f);
        // With a fade of 0.1 s, the volume is full 0.2 s after play.
        Assert.True(song.isPlaying && song.volume == 1);
        Assert.True(Host.RunUntil(() => count.gameObject.activeInHierarchy));
        Assert.Equal("1", count.text);
        Host.RunUntil(() => text.text != "");
        Assert.Equal("LA LA LA PREMIER VERS", text.text);
        // Chanson1's first line starts at 1500 ms and previews 500 ms ahead, so it shows at about
        // 1000 ms.
        Assert.InRange(Ms(), 1000, 1150);
        Host.RunFor(0.2f);
        Assert.InRange(fill.fillAmount, 0.2f, 0.7f);
        Assert.True(Host.RunUntil(() => !count.transform.parent.gameObject.activeSelf));
        // The countdown's container hides near the line's start, at 1500 ms.
        Assert.InRange(Ms(), 1450, 1650);
        Host.RunFor(0.35f);
        Assert.Equal((Color.white, "00 : 01"), (fill.color, time.text));
        Assert.InRange(mask.sizeDelta.x, 15, 60);
        // About 1.9 s into the 2.2 s song the clock reads 00 : 01 and the slider is between 0.6
        // and 1.
        Assert.InRange(slider.value, 0.6f, 1);

        Gm.PlayPauseKaraoke();
        Host.RunFor(0.2f);
        Assert.True(!song.isPlaying && song.volume == 0);
        // Paused, the volume has faded to 0. The stopwatch, mask width, clock and slider must stay
        // equal over the next 0.3 s.
        var frozen = (Ms(), mask.sizeDelta.x, time.text, slider.value);
        Host.RunFor(0.3f);
        Assert.Equal(frozen, (Ms(), mask.sizeDelta.x, time.text, slider.value));
        Gm.PlayPauseKaraoke();
        Host.RunFor(0.1f);
        Assert.True(song.isPlaying && mask.sizeDelta.x > frozen.Item2);
        // Once resumed, the song reaches its end within 2 s, which resets the stopwatch, slider,
        // clock and lyrics to their start.
        Host.RunUntil(() => Gm.currentGameState == GameState.iddle, 2);
        Assert.Equal((0L, 0f, "00 : 00", "", false), (Ms(), slider.value, time.text, text.text, song.isPlaying));

        Gm.PlayPauseKaraoke();
        Host.Frames(5);
        // Exiting mid-song pauses and shows the confirmation, with the animator's
        // displayExitConfirmation set.
        Gm.ExitKaraoke();
        var confirm = G<GameObject>(Gm, "m_exitConfirmation");
        Assert.True(confirm.activeSelf && G<Animator>(Gm, "m_exitConfirmationAnimator").GetBool("displayExitConfirmation"));
        Assert.Equal(GameState.Paused, Gm.currentGameState);
        // ManageExitConfirmation(false) ends in the choice panel, idle, with the song stopped and
        // the stopwatch at 0.
        Gm.ManageExitConfirmation(false);
        Host.RunFor(0.2f);
        Assert.Equal((GameState.iddle, false, false, 0L), (Gm.currentGameState, confirm.activeSelf, song.isPlaying, Ms()));
        Assert.True(GameObject.Find("ChoicePanel") != null && GameObject.Find("GamePanel") == null);
    }

    [Fact]
    public void J16_IntroTouchesTurnThePagesThenCloseAndRewind()
    {
        Scene();
        Host.Frame();
        var intro = Ui.popinIntro;
        intro.parent.gameObject.SetActive(true);
        foreach (var pages in new[] { "010", "001", "100" })
        {
            // Each touch shows the next page. Touching the last one closes the intro and turns
            // back to the first page.
            Ui.OnIntroScreenTouched();
            Assert.Equal(pages, string.Concat(intro.Cast<Transform>().Select(p => p.gameObject.activeSelf ? 1 : 0)));
        }
        Assert.False(intro.parent.gameObject.activeSelf);
        var ui = Ui;
        // A second UIManagerKaraoke does not replace the existing Instance.
        Add<UIManagerKaraoke>(Obj("Copy"));
        Assert.Same(ui, Ui);
    }

    [Fact]
    public void J17_RecordListenBackAndSave()
    {
        Launch();
        Host.MicrophoneSamples = new[] { 0.5f, -0.25f };
        Record(0.4f);
        var replay = Am.audioSourceSongReplay.clip;
        var mic = Am.audioSourceRecordReplay.clip;
        int start = G<int>(Rec, "startSample");
        // The curtains take 0.3 s of the song, the recording 0.4 s.
        Assert.InRange(start, 11000, 20000);
        Assert.InRange(replay.samples, 15000, 24000);
        var part = new float[replay.samples];
        var got = new float[replay.samples];
        Am.audioSourceSong.clip.GetData(part, start);
        replay.GetData(got, 0);
        // The song replay clip is exactly the song's samples from startSample on.
        Assert.Equal(part, got);
        Assert.True(Gm.currentGameState == GameState.Paused && G<Animation>(Gm, "PopUpListenBackAnimation").gameObject.activeSelf);

        Gm.StartStopKaraokeReplay();
        Assert.True(Am.audioSourceSongReplay.isPlaying && Am.audioSourceRecordReplay.isPlaying);
        // Replay runs both sources until isPlayingBack clears, within 2 s here.
        Host.RunUntil(() => !Gm.isPlayingBack, 2);
        Assert.False(Replaying || Gm.isPlayingBack);

        Am.SaveAudioClipsReplay();
        var path = Path.Combine(Application.persistentDataPath, "QuelquesMixeries.wav");
        var wav = File.ReadAllBytes(path);
        File.Delete(path);
        // Reads the 16-bit little-endian sample i after the 44-byte WAV header.
        short At(int i) => BitConverter.ToInt16(wav, 44 + 2 * i);
        // A stereo 44100 Hz mix as long as the microphone's clip: each frame adds the take's and the song's samples.
        Assert.Equal(44 + 4 * (long)mic.samples * 44100 / 48000, wav.Length);
        var voice = new float[mic.samples];
        mic.GetData(voice, 0);
        foreach (int k in new[] { 0, 1, got.Length / 2, got.Length + 1 })
        {
            // Frame k takes voice sample k*48000/44100, truncated (k = 1 reads voice[1]), plus the
            // song sample, or 0 past the replay's end. The sum, scaled by short.MaxValue, goes on
            // both channels.
            var both = (short)((voice[k * 48000L / 44100] + (k < got.Length ? got[k] : 0)) * short.MaxValue);
            Assert.Equal((both, both), (At(2 * k), At(2 * k + 1)));
        }

        Gm.StartStopKaraokeReplay();
        Host.Frames(3);
        Gm.OpenClosePopUpListenBack(false);
        // Closing the listen-back popup stops any replay and returns the game to idle.
        Assert.False(Replaying || G<bool>(Gm, "listenBackOpened"));
        Assert.Equal(GameState.iddle, Gm.currentGameState);
        // Closing dropped the recording: a replay now does nothing.
        Gm.StartStopKaraokeReplay();
        Host.Frame();
        Assert.False(Replaying);
    }

    [Fact]
    public void J18_SingerReportsEachPressAndReleaseOnce()
    {
        var go = Obj("Singer", active: false);
        var singer = Add<Singer>(go, "m_singerIndex", 2);
        go.SetActive(true);
        var got = new List<(int, bool)>();
        // AwakeSinger hands back the event that reports the singer index with the held state.
        singer.AwakeSinger().AddListener((i, held) => got.Add((i, held)));
        foreach (var p in new[] { Pointer.Down, Pointer.Down, Pointer.Up, Pointer.Up, Pointer.Down, Pointer.Up }) Host.Send(go, p);
        // Repeated downs and ups are dropped, so six events give four reports.
        Assert.Equal(new[] { (2, true), (2, false), (2, true), (2, false) }, got);
    }

    [Fact]
    public void AReplayPausedOrClosedMidwayStillPlaysToItsEnd()
    {
        Launch();
        for (int i = 0; i < 2; i++)
        {
            Record(0.5f);
            // Replay is toggled three times, 0.1 and 0.4 s apart, and is still playing 0.2 s after
            // the third toggle.
            foreach (float wait in new[] { 0.1f, 0.4f, 0.2f })
            {
                Gm.StartStopKaraokeReplay();
                Host.RunFor(wait);
            }
            Assert.True(Replaying);
            // The first round closes the popup during a replay before recording again.
            if (i == 0) Gm.OpenClosePopUpListenBack(false);
        }
        // Both replays have still finished within 1 s more.
        Host.RunUntil(() => !Gm.isPlayingBack, 1);
        Assert.False(Replaying || Gm.isPlayingBack);
    }

    [Fact]
    public void PausingWhileRecordingFinishesTheRecording()
    {
        Launch();
        Rec.ManageRecording();
        Assert.True(Host.RunUntil(() => !Ui.isCurtainsAnimationPlaying));
        Host.RunFor(0.3f);
        // Pausing after 0.3 s of recording ends the recording and opens listen-back, which can
        // replay and save it.
        Gm.PlayPauseKaraoke();
        Assert.True(Host.RunUntil(() => G<bool>(Gm, "listenBackOpened")));
        Gm.StartStopKaraokeReplay();
        Assert.True(Am.audioSourceSongReplay.isPlaying && Am.audioSourceRecordReplay.isPlaying);
        Am.SaveAudioClipsReplay();
        var path = Path.Combine(Application.persistentDataPath, "QuelquesMixeries.wav");
        Assert.True(File.Exists(path));
        File.Delete(path);
    }

    [Fact]
    public void ACountdownStartingWithTheSongCountsOnceASecond()
    {
        Scene();
        Host.Frame();
        Host.Set(KaraokePlayer.Instance, "countdownSettedTime", 2);
        Host.Click(GameObject.Find("SongButton2"));
        var count = G<TextMeshProUGUI>(KaraokePlayer.Instance, "countdownText");
        Gm.PlayPauseKaraoke();
        Host.RunFor(0.5f);
        Gm.PlayPauseKaraoke();
        Host.RunFor(0.3f);
        // 0.5 s played and then 0.3 s paused still shows 2. Another 0.6 s of play, 1.1 s in all,
        // shows 1, so paused time does not count.
        Assert.Equal("2", count.text);
        Gm.PlayPauseKaraoke();
        Host.RunFor(0.6f);
        Assert.Equal("1", count.text);
    }

    [Fact]
    public void ALineStartingAtThePreviewTimeShowsAtOnce()
    {
        Scene();
        Host.Frame();
        // The preview of 1500 ms equals Chanson1's first line start, so the line shows at once.
        Host.Set(KaraokePlayer.Instance, "previewTime", 1500f);
        Host.Click(GameObject.Find("SongButton1"));
        Gm.PlayPauseKaraoke();
        Host.RunFor(0.2f);
        Assert.Equal("LA LA LA PREMIER VERS", G<TextMeshProUGUI>(G<TextSubtitle>(KaraokePlayer.Instance, "textSubtitle0"), "normalText").text);
    }

    [Fact]
    public void SongEndResetsEveryPlay()
    {
        // A 0.5 s song lets each play end, returning to idle within 1.5 s, and a second play ends
        // the same way.
        Launch(0.5f);
        for (int i = 0; i < 2; i++)
        {
            Gm.PlayPauseKaraoke();
            Assert.True(Host.RunUntil(() => Gm.currentGameState == GameState.iddle, 1.5f));
        }
    }
}
