/*
 * Holds the quiz scene's UI references as a singleton and drives its screens. These are a question
 * counter shown as n/10, a per-level result screen with retry or next, a final fading end screen,
 * and answer containers built from a prefab. The result screen depends on the score passed in and
 * on GameManagerQuizz.Instance.currentLevel. Next and quit both call
 * GameManagerQuizz.ResetAndStart(false) before changing level or returning to the selector.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIManagerQuizz : MonoBehaviour
{
    public GameObject         levelSelector;
    public GameObject         QuizzContainer;
    public GameObject         quitGameBtn;
    public GameObject         goToMenuBtn;
    public GameObject         tutoPopin;

    [Header("EndScreens")]
    public GameObject         endScreenTimer;

    public GameObject         endScreenQuestions;
    public GameObject         endGameQuestions;
    [SerializeField]
    private GameObject        _confirmPanel;

    public TextMeshProUGUI    endScreenTitle;
    public TextMeshProUGUI    endScreenScore;
    public TextMeshProUGUI    endGameScore;

    public GameObject         retryBtn;
    public GameObject         nextBtn;
    
    private static UIManagerQuizz   instance = null;
    public static UIManagerQuizz    Instance
    {
        get { return instance; }
    }

    [Header("Answers")]
    public GameObject         answerMenu;
    public GameObject         answerBox;
    public GameObject         basicAnswerContainer;
    public TextMeshProUGUI    questionCounter;
    public Image              timerClock;
    [HideInInspector] public Animator answerMenuAnimatorComp;
    [HideInInspector] public Vector3  answerMenuInitPos;
    public List<GameObject>   prefabAnswerContainerList;
    [SerializeField]
    private GameObject        _prefabAnswerContainer;
    private GameObject        _answerContainer;

    private int               _actualQuestionCount;

    private void Awake()
    { 
        if (instance != null && instance != this)
        {
            Object.Destroy(gameObject);
            return;
        }
        instance = this;
        // The list is recreated here, so entries set in the inspector are dropped at runtime.
        prefabAnswerContainerList = new List<GameObject>();

        // Captured in Awake, before any Start runs, as the answer menu's starting position.
        answerMenuInitPos = answerMenu.transform.position;
    }

    void Start()
    {
        _actualQuestionCount = 1;
        // The counter is 1-based, and the total of 10 is fixed in the text.
        questionCounter.text = _actualQuestionCount + "/10";

        answerMenuAnimatorComp = answerMenu.GetComponent<Animator>();
    }

    public void    ShowEndScreenTimer()
    {
        endScreenTimer.SetActive(true);
    }
    
    public void    ShowEndScreenQuestion(int answers)
    {
        // From level 3 on, a score of 5 or more skips the result screen and plays the final fade
        // instead. Example: level 3 with 7 shows "7/10" on endGameQuestions, while level 2 with 7
        // shows the congratulation title and the next button.
        if (GameManagerQuizz.Instance.currentLevel >= 3 && answers >= 5)
        {
            endGameScore.text = answers + "/10";
            StartCoroutine("EndCoroutine");

        }

        else if (answers == 0)
        {
            endScreenTitle.text = "Retente ta chance !";
            endScreenScore.text = answers + "/10";
            retryBtn.SetActive(true);
            nextBtn.SetActive(false);
            endScreenQuestions.SetActive(true);
        }
        else if (answers < 5)
        {
            endScreenTitle.text = "Retente ta chance !";
            endScreenScore.text = answers + "/10";
            retryBtn.SetActive(true);
            nextBtn.SetActive(false);
            endScreenQuestions.SetActive(true);
        }

        else if (answers >= 5 && answers < 10)
        {
            endScreenTitle.text = "Bravo, tu as eu plus de 5 bonnes réponses";
            endScreenScore.text = answers + "/10";
            retryBtn.SetActive(false);
            nextBtn.SetActive(true);
            endScreenQuestions.SetActive(true);
        }

        else if (answers == 10)
        {
            endScreenTitle.text = "Bravo, tu as eu tout juste";
            endScreenScore.text = "10/10";
            retryBtn.SetActive(false);
            nextBtn.SetActive(true);
            endScreenQuestions.SetActive(true);
        }

    }



    public void    InitScrollContainer(GameObject instru)
    {
        // Each call creates a new container under answerBox and records it in
        // prefabAnswerContainerList. It then reparents the instrument into that container at world
        // origin.
        _answerContainer = Instantiate(_prefabAnswerContainer, Vector3.zero, Quaternion.identity, answerBox.transform);
        prefabAnswerContainerList.Add(_answerContainer);
        instru.transform.SetParent(_answerContainer.transform);
        instru.transform.position = Vector3.zero;
    }

    public void    UpdateQuestionCounter()
    {
        _actualQuestionCount++;
        questionCounter.text = _actualQuestionCount + "/10";
    }

    public void    ResetQuestionCounter()
    {
        _actualQuestionCount = 1;
        questionCounter.text = _actualQuestionCount + "/10";
    }

    public void    OnClickNext()
    {
        // The reset runs before selectLevel, so the next level starts from a cleared state.
        GameManagerQuizz.Instance.ResetAndStart(false);
        GameManagerQuizz.Instance.selectLevel(GameManagerQuizz.Instance.currentLevel + 1);
    }

    public void     OnQuitGame()
    {
        GameManagerQuizz.Instance.ResetAndStart(false);
        quitGameBtn.SetActive(false);
        goToMenuBtn.SetActive(true);
        levelSelector.SetActive(true);
        QuizzContainer.SetActive(false);
        endScreenQuestions.SetActive(false);
        endGameQuestions.SetActive(false);
        endScreenTimer.SetActive(false);
    }

    public void     OpenCloseConfirm()
    {
        // Toggles the confirm panel by its current active state.
        if (_confirmPanel.activeSelf)
        {
            _confirmPanel.SetActive(false);
        }
        else
        {
            _confirmPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Fades the final panel in over 2 s and its first child over 1 s, then holds for 3 unscaled
    /// seconds and fades both out. OnQuitGame runs when the child's 1 s fade-out ends, returning to
    /// the level selector.
    /// </summary>
    IEnumerator     EndCoroutine()
    {
        endGameQuestions.SetActive(true);
        endGameQuestions.GetComponent<Image>().DOFade(1f, 2f);
        endGameQuestions.transform.GetChild(0).gameObject.GetComponent<Image>().DOFade(1f, 1f);

        yield return new WaitForSecondsRealtime(3f);
        endGameQuestions.GetComponent<Image>().DOFade(0f, 2f);
        endGameQuestions.transform.GetChild(0).gameObject.GetComponent<Image>().DOFade(0f, 1f).OnComplete(OnQuitGame);
        yield break;
    }
} 
