/*
 * Plays the current question's audio clip and serves as the drop target for answers. Awake sets up
 * a singleton and caches its components. GameManagerQuizz assigns question and calls InitClip, and
 * the first AskQuestion opens the answer menu and starts the countdown. Pointer enter and exit
 * track whether an answer is held over the asker, and Reset restores the first-click state for a
 * new game.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestionAsker : MonoBehaviour
{
    #region Singleton
    private static QuestionAsker instance = null;
    public static QuestionAsker Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;

        _audioSourceComp = GetComponent<AudioSource>();
        _imageComp = GetComponent<Image>();
        firstClick = true;
        isOverred = false;
        _animCom = GetComponent<Animator>();
        // The starting sprite is kept so Reset can restore it after AskQuestion swaps in
        // receptorState.
        initState = _imageComp.sprite;

        _btnComp = GetComponent<Button>();
    }
    #endregion

    #region Variables

    AudioSource _audioSourceComp;
    Image _imageComp;
    Button _btnComp;

    AudioClip _questionClip;

    bool firstClick;

    [SerializeField]
    Sprite receptorState;
    Sprite initState;
    [SerializeField]
    GameObject playImg;

    [HideInInspector]
    public Animator _animCom;

    public QuestionElements question;

    float startTime;
    float stopTime;

    [HideInInspector]
    public bool isOverred;

    public GameObject rightImg;
    public GameObject wrongImg;
    #endregion

    #region Override Methods

    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    #endregion

    #region Custom Methods

    public void InitClip()
    {
        _questionClip = question.questionClip;
        _audioSourceComp.clip = _questionClip;
    }

    public void AskQuestion()
    {
        // Each call restarts the clip from startTime; only the first call also changes the scene.
        _audioSourceComp.time = startTime;
        _audioSourceComp.Play();

        if (firstClick)
        {
            UIManagerQuizz.Instance.answerMenuAnimatorComp.Play("QuizzMenuEnterAnim");
            // Started by name so EndGame and ResetAndStart can stop it with
            // StopCoroutine("Counter").
            GameManagerQuizz.Instance.StartCoroutine("Counter");
            _btnComp.enabled = false;
            _imageComp.sprite = receptorState;
            playImg.SetActive(false);
            firstClick = false;
        }
    }

    public void StopSound()
    {
        _audioSourceComp.Stop();
    }


    public void MouseOverEnter()
    {
        isOverred = true;

        // answerFound changes only while a drag is in progress; entering with no drag leaves it as
        // it was. MouseUp reads it together with isOverred.
        if(GameManagerQuizz.Instance.isDragging && GameManagerQuizz.Instance.draggedObject == question.rightAnswer)
        {
            GameManagerQuizz.Instance.answerFound = true;
        }
        else if(GameManagerQuizz.Instance.isDragging && GameManagerQuizz.Instance.draggedObject != question.rightAnswer)
        {
            GameManagerQuizz.Instance.answerFound = false;
        }
    }

    public void MouseOverExit()
    {
        isOverred = false;
    }

    #region Reset

    public void Reset()
    {
        _btnComp.enabled = true;
        firstClick = true;
        playImg.SetActive(true);
        UIManagerQuizz.Instance.answerMenuAnimatorComp.Play("Default");
        _imageComp.sprite = initState;
    }

    #endregion

    #endregion

}
