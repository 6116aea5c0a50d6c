/*
 * Runs the quiz as a scene-wide singleton. Question and answer components add themselves to the
 * easy, hard, male and female pools in their own Start. selectLevel fixes per-level counts and
 * quotas; InitGame then draws the game's questions, asks one and builds a shuffled answer set
 * around its right answer. A drop over the question asker starts Completion, which shows the
 * result and then either ends the game at ten questions or lets Reset return answers to their
 * pools and ask the next. Counter runs the countdown clock; ResetAndStart undoes a whole game.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameManagerQuizz : MonoBehaviour
{
    #region Singleton
    private static GameManagerQuizz instance = null;

    //An accessor to retrieve the instance (in readonly)
    public static GameManagerQuizz Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        // A second manager destroys its own GameObject and returns, so Instance keeps the first
        // one.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;

        // The pools are created here, before any Start, because QuestionElements and
        // AnswerElements add themselves to them in their Start.
        myEasyQuestions = new List<QuestionElements>();
        myHardQuestions = new List<QuestionElements>();
        myFemaleAnswer = new List<AnswerElements>();
        myMaleAnswer = new List<AnswerElements>();
    }
    #endregion

    #region Variables

    [Header("Timer Init")]
    [SerializeField]
    [Tooltip("Timer is in seconds ex: If you want 1 min, enter '60' ")]
    float _timer;
    float _timerCount;
        
    int _currentQuestion;

    int _easyQuestionNum;
    int _hardQuestionNum;
    [SerializeField]
    int _answersNum;
    
    [SerializeField]
    Color basicColor;

    //Distribution des réponses aléatoires
    int _randomGenreAnswer;
    int _sameGenreAnswer;
    int _equalGenreAnswer;

    /// <summary>
    /// Stays true unless an active GameObject named "GlobalDatas" exists at Start; while true,
    /// SceneLoader does nothing.
    /// </summary>
    bool debugMode = true;

    public List<QuestionElements> myEasyQuestions;   //Toutes les q
    public List<QuestionElements> myHardQuestions;   //Toutes les q

    public List<AnswerElements> myFemaleAnswer;      //Toutes les r
    public List<AnswerElements> myMaleAnswer;        //Toutes les r

    public List<QuestionElements> selectedQuestions; //Les q choisies pour chaque lvl
    public List<AnswerElements> selectedAnswers;     //Les r choisies sur lesquelles il faudra choisir

    [HideInInspector]
    public int currentLevel;

    [HideInInspector]
    public bool isDragging;
    [HideInInspector]
    public AnswerElements draggedObject;

    /// <summary>
    /// Written by QuestionAsker.MouseOverEnter during a drag and read by AnswerElements.MouseUp to
    /// choose a right or wrong Completion.
    /// </summary>
    [HideInInspector]
    public bool answerFound;
    [HideInInspector]
    public int rightAnswers;

    #endregion

    #region Interval Methods

    // Use this for initialization
    void Start ()
    {
        UIManagerQuizz.Instance.levelSelector.SetActive(true);
        UIManagerQuizz.Instance.QuizzContainer.SetActive(false);
        UIManagerQuizz.Instance.endScreenTimer.SetActive(false);
        UIManagerQuizz.Instance.endScreenQuestions.SetActive(false);
        UIManagerQuizz.Instance.quitGameBtn.SetActive(false);
        UIManagerQuizz.Instance.goToMenuBtn.SetActive(true);

        if (GameObject.Find("GlobalDatas") != null)
        {
            debugMode = false;
        }

    }

    public void selectLevel(int lvlNum)
    {
        currentLevel = lvlNum;
        // Every level totals ten questions (9+1, 8+2, 5+5), matching the ten-question end check in
        // Completion. Its three answer-type quotas also total ten (3+4+3), so SelectAnswerType has
        // one for each question. _answersNum counts the right answer too: level 3 shows one right
        // answer and four others. An unknown level keeps whatever values were set before.
        switch (lvlNum)
        {
            case 1:
                _easyQuestionNum = 9;
                _hardQuestionNum = 1;
                _answersNum = 2;
                _randomGenreAnswer = 3;
                _sameGenreAnswer = 4;
                _equalGenreAnswer = 3;
                break;
            case 2:
                _easyQuestionNum = 8;
                _hardQuestionNum = 2;
                _answersNum = 3;
                _randomGenreAnswer = 3;
                _sameGenreAnswer = 4;
                _equalGenreAnswer = 3;
                break;
            case 3:
                _easyQuestionNum = 5;
                _hardQuestionNum = 5;
                _answersNum = 5;
                _randomGenreAnswer = 3;
                _sameGenreAnswer = 4;
                _equalGenreAnswer = 3;
                break;
            default:
                break;
        }
        
        UIManagerQuizz.Instance.levelSelector.SetActive(false);
        UIManagerQuizz.Instance.QuizzContainer.SetActive(true);
        UIManagerQuizz.Instance.quitGameBtn.SetActive(true);
        UIManagerQuizz.Instance.goToMenuBtn.SetActive(false);

        UIManagerQuizz.Instance.tutoPopin.SetActive(true);

        InitGame();
    }

    void InitGame()
    {

        // The countdown restarts from the inspector value; Counter itself starts only on the first
        // call of QuestionAsker.AskQuestion.
        _timerCount = _timer;

        answerFound = false;
        rightAnswers = 0;
       

        UIManagerQuizz.Instance.ResetQuestionCounter();

        UIManagerQuizz.Instance.endScreenTimer.SetActive(false);
        UIManagerQuizz.Instance.endScreenQuestions.SetActive(false);

        // Draws without replacement: each pick is removed from its pool so no question appears
        // twice in one game. The integer Range excludes its upper bound, so with 12 easy questions
        // _selector runs 0 to 11; a pool with fewer questions than requested ends in indexing an
        // empty list, which throws.
        for (int i = 0; i < _easyQuestionNum; i++)
        {
            int _selector = Random.Range(0, myEasyQuestions.Count);
            selectedQuestions.Add(myEasyQuestions[_selector]);
            myEasyQuestions.Remove(myEasyQuestions[_selector]);
        }

        for (int i = 0; i < _hardQuestionNum; i++)
        {
            int _selector = Random.Range(0, myHardQuestions.Count);
            selectedQuestions.Add(myHardQuestions[_selector]);
            myHardQuestions.Remove(myHardQuestions[_selector]);
        }

        SelectRandomQuestion();
        SelectAnswers();
        
        // The first question is already asked at this point, so the counter starts at 1.
        _currentQuestion = 1;

    }

    void SelectRandomQuestion()
    {
        // Removing the picked question keeps it from being asked twice; it goes back to its
        // difficulty pool only in Reset or ResetAndStart.
        int _selector = Random.Range(0, selectedQuestions.Count);
        QuestionElements _q = selectedQuestions[_selector];
        QuestionAsker.Instance.question = _q;
        QuestionAsker.Instance.InitClip();

        selectedQuestions.Remove(_q);
    }

    void SelectAnswers()
    {
        AnswerElements _firstAnswer = QuestionAsker.Instance.question.rightAnswer;

        // The right answer always goes in first and leaves its genre pool, so the selectors below
        // cannot add it again.
        selectedAnswers.Add(_firstAnswer);

        // True means the right answer is female; the Same and Equal selectors use it to pick
        // genres.
        bool _firstAnswerBool;

        if (_firstAnswer.answerGenre == AnswerElements.Genre.Male)
        {
            _firstAnswerBool = false;
            myMaleAnswer.Remove(_firstAnswer);
        }
        else
        {
            _firstAnswerBool = true;
            myFemaleAnswer.Remove(_firstAnswer);
        }

        SelectAnswerType(_firstAnswer, _firstAnswerBool);

        // Fisher–Yates shuffle: position i swaps with a random position from i to the end, so the
        // right answer does not stay first. With three answers, i = 0 swaps with 0, 1 or 2, i = 1
        // with 1 or 2, and i = 2 with itself.
        for (int i = 0; i < selectedAnswers.Count; i++)
        {
            AnswerElements temp = selectedAnswers[i];
            int randomIndex = Random.Range(i, selectedAnswers.Count);
            selectedAnswers[i] = selectedAnswers[randomIndex];
            selectedAnswers[randomIndex] = temp;       
        }

        for (int i = 0; i < selectedAnswers.Count; i++)
        {
            // Init runs after InitScrollContainer, so the parent it records for EndDrag is
            // whatever that call leaves.
            UIManagerQuizz.Instance.InitScrollContainer(selectedAnswers[i].gameObject);
            selectedAnswers[i].Init();
        }
    }


    //UTILITAIRE
    void RandomAnswerSelector()
    {
        // Fills the other _answersNum - 1 slots with a coin flip per slot between the male and
        // female pools; if the chosen pool is empty, the pick falls back to the other one.
        for (int i = 0; i < _answersNum - 1; i++)
        {
            int _selector = Random.Range(0, 2);

            //Nombre aléatoire entre 0 et 1, H ou F aléatoire
            if (_selector == 0 && myMaleAnswer.Count > 0)
            {
                int randomPick = Random.Range(0, myMaleAnswer.Count);
                selectedAnswers.Add(myMaleAnswer[randomPick]);
                myMaleAnswer.Remove(myMaleAnswer[randomPick]);
            }
            else if (_selector == 1 && myFemaleAnswer.Count > 0)
            {
                int randomPick = Random.Range(0, myFemaleAnswer.Count);
                selectedAnswers.Add(myFemaleAnswer[randomPick]);
                myFemaleAnswer.Remove(myFemaleAnswer[randomPick]);
            }
            else if (_selector == 0 && myMaleAnswer.Count <= 0)
            {
                int randomPick = Random.Range(0, myFemaleAnswer.Count);
                selectedAnswers.Add(myFemaleAnswer[randomPick]);
                myFemaleAnswer.Remove(myFemaleAnswer[randomPick]);
            }
            else if (_selector == 1 && myFemaleAnswer.Count <= 0)
            {
                int randomPick = Random.Range(0, myMaleAnswer.Count);
                selectedAnswers.Add(myMaleAnswer[randomPick]);
                myMaleAnswer.Remove(myMaleAnswer[randomPick]);
            }
            else
            {
                throw new System.Exception("RANDOM ANSWER SELECTOR : L'UN DES TABLEAU EST VIDE. NE PEUT PAS CONTINUER.");
            }

        }
    }
    /// <summary>
    /// Fills the other slots from the pool of the right answer's genre (female when switcher is
    /// true), falling back to the other pool once that one is empty.
    /// </summary>
    void SameAnswerSelector(bool switcher)
    {
        for (int i = 0; i < _answersNum - 1; i++)
        {

            if(switcher && myFemaleAnswer.Count > 0)
            {
                int _selector = Random.Range(0, myFemaleAnswer.Count);
                selectedAnswers.Add(myFemaleAnswer[_selector]);
                myFemaleAnswer.Remove(myFemaleAnswer[_selector]);
            }
            else if (switcher && myFemaleAnswer.Count <= 0)
            {
                int _selector = Random.Range(0, myMaleAnswer.Count);
                selectedAnswers.Add(myMaleAnswer[_selector]);
                myMaleAnswer.Remove(myMaleAnswer[_selector]);
            }
            else if (!switcher && myMaleAnswer.Count > 0)
            {
                int _selector = Random.Range(0, myMaleAnswer.Count);
                selectedAnswers.Add(myMaleAnswer[_selector]);
                myMaleAnswer.Remove(myMaleAnswer[_selector]);
            }
            else if (!switcher && myMaleAnswer.Count <= 0)
            {
                int _selector = Random.Range(0, myFemaleAnswer.Count);
                selectedAnswers.Add(myFemaleAnswer[_selector]);
                myFemaleAnswer.Remove(myFemaleAnswer[_selector]);
            }
            else
            {
                throw new System.Exception("SAME ANSWER SELECTOR : COUILLE DANS LE PATE");
            }
        }
    }
    /// <summary>
    /// Alternates genres slot by slot, starting with the genre opposite the right answer. For a
    /// female right answer and _answersNum 5, the others come out male, female, male, female,
    /// giving three female and two male. No branch covers both pools being empty, so indexing then
    /// throws.
    /// </summary>
    void EqualAnswerSelector(bool switcher)
    {
        for (int i = 0; i < _answersNum - 1; i++)
        {
            if (!switcher && myFemaleAnswer.Count > 0)
            {
                int _selector = Random.Range(0, myFemaleAnswer.Count);
                selectedAnswers.Add(myFemaleAnswer[_selector]);
                myFemaleAnswer.Remove(myFemaleAnswer[_selector]);
            }
            else if (!switcher && myFemaleAnswer.Count <= 0)
            {
                int _selector = Random.Range(0, myMaleAnswer.Count);
                selectedAnswers.Add(myMaleAnswer[_selector]);
                myMaleAnswer.Remove(myMaleAnswer[_selector]);
            }
            else if (switcher && myMaleAnswer.Count > 0)
            {
                int _selector = Random.Range(0, myMaleAnswer.Count);
                selectedAnswers.Add(myMaleAnswer[_selector]);
                myMaleAnswer.Remove(myMaleAnswer[_selector]);
            }
            else if (switcher && myMaleAnswer.Count <= 0)
            {
                int _selector = Random.Range(0, myFemaleAnswer.Count);
                selectedAnswers.Add(myFemaleAnswer[_selector]);
                myFemaleAnswer.Remove(myFemaleAnswer[_selector]);
            }
            switcher = !switcher;
        }
    }



    /// <summary>
    /// AnswerElements.MouseUp starts this, so the coroutine runs on that answer's component. All
    /// answers lose interactivity first so nothing else can be dragged during the pause.
    /// </summary>
    public IEnumerator Completion(bool rightAnswer, float delay)
    {
        foreach(AnswerElements a in selectedAnswers)
        {
            a.SetInteractivity(false);
        }

        if (rightAnswer)
        {
            draggedObject.SetModeRight();
            QuestionAsker.Instance.rightImg.SetActive(true);

            rightAnswers += 1;
        }
        else
        {
            draggedObject.SetModeWrong();
            QuestionAsker.Instance.wrongImg.SetActive(true);
        }

        draggedObject.transform.SetParent(QuestionAsker.Instance.transform);
        // DOTween moves the tile to 50 units above the asker's centre over one second, snapping to
        // whole values.
        draggedObject.transform.DOLocalMove(new Vector3(0f, 50f, 0f), 1, true);
        
        _currentQuestion +=1;

        // The drag slot is cleared before the wait; the answers disabled above keep InitDrag from
        // being reached until Reset or ResetAndStart re-enables them.
        isDragging = false;
        draggedObject = null;

        yield return new WaitForSecondsRealtime(delay);


        QuestionAsker.Instance.rightImg.SetActive(false);
        QuestionAsker.Instance.wrongImg.SetActive(false);

        // _currentQuestion was 1 for the first question and gains one per answer, so after the
        // tenth answer it reaches 11 and the game ends.
        if (_currentQuestion > 10)
        {
            EndGame(false);
        }
        else
        {
            UIManagerQuizz.Instance.UpdateQuestionCounter();
            QuestionAsker.Instance._animCom.Play("QuestionAskerSwitchAnim");

            Reset();
        }



    }

    void EndGame(bool isTimer)
    {
        // Stopping by name matches AskQuestion, which starts Counter on this manager with the same
        // string, so a running countdown cannot later call EndGame(true).
        StopCoroutine("Counter");
        QuestionAsker.Instance.StopSound();

        if (isTimer)
        {
            UIManagerQuizz.Instance.ShowEndScreenTimer();
        }
        else
        {
            UIManagerQuizz.Instance.ShowEndScreenQuestion(rightAnswers);
        }
    }

    /// <summary>
    /// Each frame subtracts the frame time and sets the clock's fill to the remaining fraction. The
    /// colour goes from basicColor to yellow over the first half of _timer and from yellow to red
    /// over the second. With _timer 60, at 15 s elapsed the colour is halfway to yellow, and at 45
    /// s halfway from yellow to red. If _timerCount is 0 or less at start, the loop is skipped and
    /// the game ends at once.
    /// </summary>
    public IEnumerator Counter()
    {
        float _colorCount = 0;

        while (_timerCount > 0)
        {
            _timerCount -= Time.deltaTime;

            float _normalisationTimer = _timerCount / _timer;
            _colorCount += Time.deltaTime;
            float _normalisationColor = _colorCount / _timer;

            UIManagerQuizz.Instance.timerClock.fillAmount = _normalisationTimer;

            if (_normalisationColor < .5)
            {
                UIManagerQuizz.Instance.timerClock.color = Color.Lerp(basicColor, Color.yellow, _normalisationColor * 2);
            }
            else
            {
                UIManagerQuizz.Instance.timerClock.color = Color.Lerp(Color.yellow, Color.red, (_normalisationColor - 0.5f) * 2);
            }

            yield return null;
        }
        EndGame(true);
        StopCoroutine("Counter");
    }

    /// <summary>
    /// Picks one of the three selectors at random and spends one of its quota. A selector with no
    /// quota left makes the method re-roll by recursion until one with quota remaining is drawn;
    /// only selectLevel refills the quotas.
    /// </summary>
    void SelectAnswerType(AnswerElements firstAnswer, bool genre)
    {
        int _randomValue = Random.Range(0, 3);

        switch (_randomValue)
        {
            case 0:
                if (_randomGenreAnswer > 0)
                {
                    _randomGenreAnswer -= 1;
                    RandomAnswerSelector();
                }
                else
                {
                    SelectAnswerType(firstAnswer, genre);
                }
                break;
            case 1:
                if (_sameGenreAnswer > 0)
                {
                    _sameGenreAnswer -= 1;
                    SameAnswerSelector(genre);
                }
                else
                {
                    SelectAnswerType(firstAnswer, genre);
                }          
                break;
            case 2:
                if (_equalGenreAnswer > 0)
                {
                    _equalGenreAnswer -= 1;
                    EqualAnswerSelector(genre);
                }
                else
                {
                    SelectAnswerType(firstAnswer, genre);
                }
                break;
            default:
                break;
        }
    }

    void Reset()
    {
        /*LES REPONSES*/

        int i = selectedAnswers.Count;

        // The count is captured first because each pass removes index 0, shrinking the list; every
        // answer returns to its genre pool, the default container and an interactive state.
        for (int j = 0; j < i; j++)
        {
            selectedAnswers[0].transform.SetParent(UIManagerQuizz.Instance.basicAnswerContainer.transform);

            if (selectedAnswers[0].answerGenre == AnswerElements.Genre.Male)
            {
                myMaleAnswer.Add(selectedAnswers[0]);
            }
            else
            {
                myFemaleAnswer.Add(selectedAnswers[0]);
            }

            selectedAnswers[0].SetInteractivity(true);
            selectedAnswers.Remove(selectedAnswers[0]);
        }

        /*LA QUESTION GAGNANTE*/

            if (QuestionAsker.Instance.question.difficulty == QuestionElements.Difficulty.Easy)
            {
                // The asked question returns to its difficulty pool for the next InitGame; it
                // already left selectedQuestions, so it cannot come back in this game.
                myEasyQuestions.Add(QuestionAsker.Instance.question);
            }
            else
            {
                myHardQuestions.Add(QuestionAsker.Instance.question);
            }
            selectedQuestions.Remove(QuestionAsker.Instance.question);

        /*LE MENU CHANSON*/

        int k = UIManagerQuizz.Instance.prefabAnswerContainerList.Count;

        for (int l = 0; l < k; l++)
        {
            GameObject go = UIManagerQuizz.Instance.prefabAnswerContainerList[0];
            // Destroy is deferred to the end of the frame, so the entry is also removed from the
            // list at once to let index 0 reach the next container.
            Destroy(go);
            UIManagerQuizz.Instance.prefabAnswerContainerList.Remove(go);
            UIManagerQuizz.Instance.answerMenu.transform.position = UIManagerQuizz.Instance.answerMenuInitPos;

        }




  
        // The countdown keeps running across questions; only EndGame and ResetAndStart stop it.
        SelectRandomQuestion();
        SelectAnswers();

    }

    /// <summary>
    /// Undoes a whole game. Answers, the asked question and every unasked question go back to their
    /// pools, the song menu is cleared, the countdown stops, and the clock and asker are reset.
    /// With init true the same level starts again through selectLevel, which also refills the
    /// answer-type quotas.
    /// </summary>
    public void ResetAndStart(bool init)
    {
        /*LES REPONSES*/

        int i = selectedAnswers.Count;

        for (int j = 0; j < i; j++)
        {
            selectedAnswers[0].transform.SetParent(UIManagerQuizz.Instance.basicAnswerContainer.transform);

            if (selectedAnswers[0].answerGenre == AnswerElements.Genre.Male)
            {
                myMaleAnswer.Add(selectedAnswers[0]);
            }
            else
            {
                myFemaleAnswer.Add(selectedAnswers[0]);
            }

            selectedAnswers[0].SetInteractivity(true);
            selectedAnswers.Remove(selectedAnswers[0]);
        }

        /*LA QUESTION GAGNANTE*/

            if (QuestionAsker.Instance.question.difficulty == QuestionElements.Difficulty.Easy)
            {
                myEasyQuestions.Add(QuestionAsker.Instance.question);
            }
            else
            {
                myHardQuestions.Add(QuestionAsker.Instance.question);
            }
            selectedQuestions.Remove(QuestionAsker.Instance.question);

        /*LES QUESTIONS*/

        int q = selectedQuestions.Count;

        for (int k = 0; k < q; k++)
        {
            if (selectedQuestions[0].difficulty == QuestionElements.Difficulty.Easy)
            {
                myEasyQuestions.Add(selectedQuestions[0]);
            }
            else
            {
                myHardQuestions.Add(selectedQuestions[0]);
            }
            selectedQuestions.Remove(selectedQuestions[0]);
        }

        /*LE MENU CHANSON*/

        int l = UIManagerQuizz.Instance.prefabAnswerContainerList.Count;

        for (int m = 0; m < l; m++)
        {
            GameObject go = UIManagerQuizz.Instance.prefabAnswerContainerList[0];
            Destroy(go);
            UIManagerQuizz.Instance.prefabAnswerContainerList.Remove(go);
            UIManagerQuizz.Instance.answerMenu.transform.position = UIManagerQuizz.Instance.answerMenuInitPos;
        }

        /*AUTRES BRIDES*/

        StopCoroutine("Counter");
        UIManagerQuizz.Instance.timerClock.fillAmount = 1;
        UIManagerQuizz.Instance.timerClock.color = basicColor;

        QuestionAsker.Instance.Reset();

        if(init)
        {
            selectLevel(currentLevel);
        }

    }

    public void SceneLoader(string desiredScene)
    {
       // Without the GlobalDatas object, scene changes are skipped.
       if(!debugMode)
        {
            GlobalDatas.Instance.LoadSceneAsync(desiredScene);
        }
    }

    #endregion
}
