/*
 * Quiz tests over one scene built in the constructor. The scene holds a level selector with three
 * level buttons, a quiz container with the QuestionAsker and the answer menu, and end, end-game
 * and confirm panels. A UIManagerQuizz and a GameManagerQuizz are wired to these, along with ten
 * answers and fourteen questions. Drop drives a full pointer drag onto a target, Rounds plays
 * quick rounds through Completion, and Right and Wrong pick answers from the current selection.
 * The tests click through levels and check scores, end screens, answer selection rules and the
 * timer.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class QuizTests : SceneTest
{
    /// <summary>
    /// Assigned in the constructor after the button lambdas that use them are created; the lambdas
    /// read the fields at click time, so they see the assigned values.
    /// </summary>
    readonly GameManagerQuizz gm;
    readonly UIManagerQuizz ui;
    readonly QuestionAsker asker;

    public QuizTests()
    {
        var root = Obj("Scene", active: false);
        var quizz = Obj("Quizz", root);
        var menu = Obj("AnswerMenu", quizz);
        menu.AddComponent<Animator>();
        var a = Obj("Asker", quizz);
        foreach (var t in new[] { typeof(AudioSource), typeof(Image), typeof(Animator), typeof(Button), typeof(QuestionAskerEventTriggerer) }) a.AddComponent(t);
        asker = Add<QuestionAsker>(a, "receptorState", new Sprite(), "playImg", Obj("Play", a), "rightImg", Obj("R", a, false), "wrongImg", Obj("W", a, false));
        a.GetComponent<Button>().onClick.AddListener(asker.AskQuestion);
        var end = Obj("End", root, false);
        var endGame = Obj("EndGame", root, false);
        endGame.AddComponent<Image>();
        Obj("Logo", endGame).AddComponent<Image>();
        var sel = Obj("Levels", root);
        // l copies i, because otherwise every lambda would share the loop variable and see its
        // final value, 4.
        for (int i = 1; i <= 3; i++) { int l = i; Btn("L" + i, sel, () => gm.selectLevel(l)); }
        var confirm = Obj("Confirm", root, false);
        // Yes closes the confirm panel and then quits the game.
        Btn("Yes", confirm, () => { ui.OpenCloseConfirm(); ui.OnQuitGame(); });
        var pool = Obj("Pool", root);
        ui = Add<UIManagerQuizz>(Obj("UI", root), "levelSelector", sel, "QuizzContainer", quizz, "quitGameBtn", Btn("Quit", root, () => ui.OpenCloseConfirm()),
            "goToMenuBtn", Obj("Menu", root), "tutoPopin", Obj("Tuto", root, false), "endScreenTimer", Obj("EndT", root, false), "endScreenQuestions", end,
            "endGameQuestions", endGame, "_confirmPanel", confirm, "endScreenTitle", Text(end), "endScreenScore", Text(end), "endGameScore", Text(endGame),
            "retryBtn", Btn("Retry", end, () => gm.ResetAndStart(true)), "nextBtn", Btn("Next", end, () => ui.OnClickNext()), "answerMenu", menu,
            "answerBox", Obj("Box", menu), "basicAnswerContainer", pool, "questionCounter", Text(quizz), "timerClock", Obj("Clock", quizz).AddComponent<Image>(),
            "_prefabAnswerContainer", Obj("Slot"));
        // 600 s keeps the timer from running out during J10; the timer test lowers it.
        gm = Add<GameManagerQuizz>(Obj("GM", root), "_timer", 600f, "basicColor", Color.white);
        // Genres alternate with i % 2 and voice types cycle with i % 5. Each answer gets eight
        // sheets of three sprites named by sheet and frame, so "52" is sheet 5, frame 2.
        var answers = Enumerable.Range(0, 10).Select(i =>
        {
            var go = Obj("A" + i, pool);
            go.AddComponent<Image>();
            go.AddComponent<AnswerEventTriggerer>();
            var ans = Add<AnswerElements>(go, "answerGenre", (AnswerElements.Genre)(i % 2), "answerVoiceType", (AnswerElements.VoiceType)(i % 5));
            for (int k = 1; k <= 8; k++) Host.Get<List<Sprite>>(ans, "spriteSheet" + k).AddRange(Enumerable.Range(0, 3).Select(j => new Sprite { name = $"{k}{j}" }));
            return ans;
        }).ToArray();
        // Nine easy and five hard questions; the right answers cycle through the ten answers, so
        // Q10 to Q13 reuse A0 to A3.
        for (int i = 0; i < 14; i++)
            Add<QuestionElements>(Obj("Q" + i, root), "questionClip", Clip(1), "rightAnswer", answers[i % 10],
                "difficulty", i < 9 ? QuestionElements.Difficulty.Easy : QuestionElements.Difficulty.Hard);
        root.SetActive(true);
        Host.Frame();
    }

    static GameObject Btn(string name, GameObject parent, UnityAction action)
    {
        var go = Obj(name, parent);
        go.AddComponent<Button>().onClick.AddListener(action);
        return go;
    }

    static TextMeshProUGUI Text(GameObject parent) { return Obj("Text", parent).AddComponent<TextMeshProUGUI>(); }

    AnswerElements Right { get { return asker.question.rightAnswer; } }
    /// <summary>
    /// The first selected answer that is not the current right one.
    /// </summary>
    AnswerElements Wrong { get { return gm.selectedAnswers.First(a => a != Right); } }
    string Sprite(AnswerElements a) { return a.GetComponent<Image>().sprite.name; }

    /// <summary>
    /// Presses at the origin, starts a drag, moves to (50, 80), enters the target if one is given,
    /// releases, and then exits the target.
    /// </summary>
    void Drop(AnswerElements a, GameObject on, bool back = false)
    {
        Input.mousePosition = Vector3.zero;
        Host.Send(a.gameObject, Pointer.Down);
        Host.Send(a.gameObject, Pointer.BeginDrag);
        Input.mousePosition = new Vector3(50, 80, 0);
        Host.Send(a.gameObject, Pointer.Drag);
        if (on) Host.Send(on, Pointer.Enter);
        // With back set, the pointer returns to where the drag started before release.
        if (back) Input.mousePosition = Vector3.zero;
        Host.Send(a.gameObject, Pointer.Up);
        if (on) Host.Send(on, Pointer.Exit);
    }

    // Quick rounds: a real drag start, then the completion the drop starts, without its 2 s wait.
    void Rounds(int count, int right)
    {
        for (int i = 0; i < count; i++)
        {
            // The first right rounds use the right answer and the rest use a wrong one.
            var a = i < right ? Right : Wrong;
            Host.Send(a.gameObject, Pointer.Down);
            Host.Send(a.gameObject, Pointer.BeginDrag);
            gm.StartCoroutine(gm.Completion(i < right, 0));
            Host.Frame();
        }
    }

    [Fact]
    public void J10_QuizRoundsScoreAndEndScreens()
    {
        Host.Click(GameObject.Find("L1"));
        // Level 1 hides the selector and shows the quiz and the tutorial popin.
        Assert.True(!ui.levelSelector.activeSelf && ui.QuizzContainer.activeSelf && ui.tutoPopin.activeSelf);
        // Ten questions in all, exactly one of them hard, and two answers offered.
        Assert.Equal((9, 1, 2), (gm.selectedQuestions.Count, gm.selectedQuestions.Append(asker.question).Count(q => q.difficulty == QuestionElements.Difficulty.Hard), gm.selectedAnswers.Count));
        Assert.Contains(Right, gm.selectedAnswers);
        Assert.All(gm.selectedAnswers, a =>
        {
            Assert.Same(ui.answerBox.transform, a.transform.parent.parent);
            // Each answer sits in a slot under the answer box and shows frame 0 of a sheet below
            // its voice type's limit in {7, 5, 8, 5, 5}.
            Assert.True(Sprite(a)[0] - '1' < new[] { 7, 5, 8, 5, 5 }[(int)a.answerVoiceType] && Sprite(a)[1] == '0');
        });

        // After the second click the question clip plays, the answer menu has entered exactly once
        // and the timer clock has begun to empty.
        Host.Click(asker.gameObject);
        Host.Frame();
        Host.Click(asker.gameObject);
        var source = asker.GetComponent<AudioSource>();
        Assert.True(source.isPlaying && source.clip == asker.question.questionClip);
        Assert.Single(ui.answerMenu.GetComponent<Animator>().playedStates, "QuizzMenuEnterAnim");
        Assert.True(ui.timerClock.fillAmount < 1);

        // A press and release without a drag, a drop on nothing, and a drag returned to its start
        // all leave the answer in its slot with no drag state.
        var slot = Right.transform.parent;
        Host.Send(Right.gameObject, Pointer.Down);
        Host.Send(Right.gameObject, Pointer.Up);
        Assert.True(Right.transform.parent == slot && gm.draggedObject == null);
        Drop(Right, null);
        Host.RunFor(0.4f);
        Assert.True(Right.transform.parent == slot && gm.draggedObject == null && !gm.isDragging);
        Drop(Right, null, back: true);
        Assert.True(Right.transform.parent == slot && gm.draggedObject == null && !gm.isDragging);
        // A second QuestionAsker does not replace Instance.
        Add<QuestionAsker>(Obj("Copy"));
        Assert.Same(asker, QuestionAsker.Instance);

        var first = asker.question;
        var wrong = Wrong;
        // A wrong drop leaves the score at 0, shows the wrong image and sets frame 2. The counter
        // still reads 1/10 after 1.8 s, then turns 2/10 within the next second along with a new
        // question.
        Drop(wrong, asker.gameObject);
        Assert.True(gm.rightAnswers == 0 && asker.wrongImg.activeSelf && Sprite(wrong)[1] == '2');
        Host.RunFor(1.8f);
        Assert.Equal("1/10", ui.questionCounter.text);
        Assert.True(Host.RunUntil(() => ui.questionCounter.text == "2/10", 1));
        Assert.NotSame(first, asker.question);
        var right = Right;
        // A right drop scores a point, shows the right image and sets frame 1.
        Drop(right, asker.gameObject);
        Assert.True(gm.rightAnswers == 1 && asker.rightImg.activeSelf && Sprite(right)[1] == '1');
        Assert.True(Host.RunUntil(() => ui.questionCounter.text == "3/10", 3));

        // After ten rounds with three right, the end screen offers retry only. After ten right it
        // offers next only, which moves to level 2 with three answers.
        Rounds(8, 2);
        Assert.True(ui.endScreenQuestions.activeSelf && ui.retryBtn.activeSelf && !ui.nextBtn.activeSelf && ui.endScreenScore.text == "3/10");
        Host.Click(ui.retryBtn);
        Assert.Equal("1/10", ui.questionCounter.text);
        Rounds(10, 10);
        Assert.True(ui.endScreenQuestions.activeSelf && !ui.retryBtn.activeSelf && ui.nextBtn.activeSelf && ui.endScreenScore.text == "10/10");
        Host.Click(ui.nextBtn);
        Assert.True(gm.currentLevel == 2 && gm.selectedAnswers.Count == 3 && !ui.endScreenQuestions.activeSelf);

        // Quitting through the confirm panel returns to the selector; GameObject.Find only finds
        // active objects, so null means the confirm panel is closed.
        Host.Click(ui.quitGameBtn);
        Host.Click(GameObject.Find("Yes"));
        Host.Frame();
        Assert.True(ui.levelSelector.activeSelf && !ui.QuizzContainer.activeSelf && GameObject.Find("Confirm") == null);
        // The pools are back to 9 easy questions, 5 hard questions and 10 answers, and the answer
        // box is empty.
        Assert.Equal((9, 5, 10, 0), (gm.myEasyQuestions.Count, gm.myHardQuestions.Count, gm.myFemaleAnswer.Count + gm.myMaleAnswer.Count, ui.answerBox.transform.childCount));

        // Level 3 offers five answers. Its end shows the end-game screen with the score, which
        // gives way to the selector within 6 s.
        Host.Click(GameObject.Find("L3"));
        Assert.Equal(5, gm.selectedAnswers.Count);
        Rounds(10, 6);
        Assert.True(ui.endGameQuestions.activeSelf && !ui.endScreenQuestions.activeSelf && ui.endGameScore.text == "6/10");
        Assert.True(Host.RunUntil(() => ui.levelSelector.activeSelf && !ui.endGameQuestions.activeSelf, 6));
    }

    [Fact]
    public void AnswerSelectorsOfferRandomSameOrAlternatingGenres()
    {
        Host.Click(GameObject.Find("L3"));
        for (int kind = 0; kind < 3; kind++)
        {
            // Exactly one selector is on in each pass, and it applies to the answers of the
            // question that follows the quick round.
            Host.Set(gm, "_randomGenreAnswer", kind == 0 ? 1 : 0);
            Host.Set(gm, "_sameGenreAnswer", kind == 1 ? 1 : 0);
            Host.Set(gm, "_equalGenreAnswer", kind == 2 ? 1 : 0);
            Rounds(1, 1);
            Assert.True(gm.selectedAnswers.Distinct().Count() == 5 && gm.selectedAnswers.Contains(Right));
            int same = gm.selectedAnswers.Count(a => a != Right && a.answerGenre == Right.answerGenre);
            // With the same-genre selector, all four other answers share the right answer's genre;
            // alternating gives two of the four; random is not checked for genre.
            if (kind > 0) Assert.Equal(kind == 1 ? 4 : 2, same);
        }
    }

    [Fact]
    public void TimerRunsOutToItsEndScreenUnlessTheGameIsQuit()
    {
        Host.Set(gm, "_timer", 0.5f);
        Host.Click(GameObject.Find("L1"));
        Host.Click(asker.gameObject);
        // Quitting right after the timer starts stops it, so 0.7 s later there is no timer end
        // screen.
        Host.Click(ui.quitGameBtn);
        Host.Click(GameObject.Find("Yes"));
        Host.RunFor(0.7f);
        Assert.False(ui.endScreenTimer.activeSelf);
        Host.Click(GameObject.Find("L1"));
        Host.Click(asker.gameObject);
        // Not yet at 0.3 s, but within the next second the timer screen shows, the question audio
        // stops, and the clock is nearly empty with its green channel below 0.2.
        Host.RunFor(0.3f);
        Assert.False(ui.endScreenTimer.activeSelf);
        Assert.True(Host.RunUntil(() => ui.endScreenTimer.activeSelf, 1));
        Assert.False(asker.GetComponent<AudioSource>().isPlaying);
        Assert.True(ui.timerClock.fillAmount <= 0.05f && ui.timerClock.color.g < 0.2f);
    }
}
