/*
 * Drives one draggable answer tile. At Start it adds itself to the game manager's male or female
 * pool. When chosen, Init records its parent and picks a random sprite sheet for its looks.
 * Pointer callbacks forwarded by AnswerEventTriggerer then run the drag: InitDrag claims the
 * manager's single dragged slot and MouseDrag follows the pointer. MouseUp either submits the
 * answer when it is released over the question asker, or returns the tile to its slot through
 * EndDrag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnswerElements : MonoBehaviour
{
    RectTransform goRT;
    Image imgComp;
    GameObject initParent;

    Sprite basicSprite;
    Sprite wrongSprite;
    Sprite rightSprite;

    AnswerEventTriggerer eventTriggerComp;

    /// <summary>
    /// Set by SelectSpriteSheet; index 0 is the basic sprite, 1 the right sprite and 2 the wrong
    /// sprite, so every sheet needs at least three entries.
    /// </summary>
    List<Sprite> selectedSpriteSheet;

    public enum Genre {Female, Male};
    public enum VoiceType { Soprano, MezzoSoprano, Tenor, Baryton, Basse };

    [SerializeField]
    List<Sprite> spriteSheet1;
    [SerializeField]
    List<Sprite> spriteSheet2;
    [SerializeField]
    List<Sprite> spriteSheet3;
    [SerializeField]
    List<Sprite> spriteSheet4;
    [SerializeField]
    List<Sprite> spriteSheet5;
    [SerializeField]
    List<Sprite> spriteSheet6;
    [SerializeField]
    List<Sprite> spriteSheet7;
    [SerializeField]
    List<Sprite> spriteSheet8;
    [SerializeField]
    List<List<Sprite>> spriteSheets;

    public Genre answerGenre;
    public VoiceType answerVoiceType;

    public Vector3 initPos;
    Vector3 oldMousePos;

    public QuestionElements question;

    private void Awake()
    {
        goRT = GetComponent<RectTransform>();
        imgComp = GetComponent<Image>();

        eventTriggerComp = GetComponent<AnswerEventTriggerer>();

        spriteSheets = new List<List<Sprite>>();
    }

    // Use this for initialization
    void Start ()
    {
        if (answerGenre == Genre.Male)
        {
            GameManagerQuizz.Instance.myMaleAnswer.Add(this); 
        }
        else
        {
            GameManagerQuizz.Instance.myFemaleAnswer.Add(this);
        }

    
     }
	
    public void Init()
    {
        initParent = transform.parent.gameObject;
        imgComp.raycastTarget = true;

        spriteSheets.AddMany(spriteSheet1, spriteSheet2, spriteSheet3, spriteSheet4, spriteSheet5,
            spriteSheet6, spriteSheet7, spriteSheet8);

        SelectSpriteSheet();
    }

    void SelectSpriteSheet()
    {
        int typeChoice;
        switch (answerVoiceType)
        {
            case VoiceType.Soprano:
                typeChoice = 7;
                break;
            case VoiceType.MezzoSoprano:
                typeChoice = 5;
                break;
            case VoiceType.Tenor:
                typeChoice = 8;
                break;
            case VoiceType.Baryton:
                typeChoice = 5;
                break;
            case VoiceType.Basse:
                typeChoice = 5;
                break;
            default:
                typeChoice = 5;
                break;
        }

        // The integer Range excludes its upper bound, so a Soprano draws from sheets 0 to 6, a
        // Tenor from all eight (0 to 7) and every other voice type from sheets 0 to 4.
        int spriteSheetnumber = UnityEngine.Random.Range(0, typeChoice);

        selectedSpriteSheet = spriteSheets[spriteSheetnumber];

        basicSprite = selectedSpriteSheet[0];
        rightSprite = selectedSpriteSheet[1];
        wrongSprite = selectedSpriteSheet[2];

        SetModeBasic();
    }

    public void SetModeRight()
    {
        imgComp.sprite = rightSprite;
    }

    public void SetModeWrong()
    {
        imgComp.sprite = wrongSprite;
    }

    public void SetModeDragged()
    {
    }

    public void SetModeBasic()
    {
        imgComp.sprite = basicSprite;
    }

    public void SetInteractivity(bool isInteractive)
    {
        eventTriggerComp.enabled = isInteractive;
    }

    public void MouseDown()
    {
        oldMousePos = Input.mousePosition;
    }

    public void MouseUp()
    {
        // Pointer up also fires for taps on tiles that never started a drag, so only the tile
        // holding the manager's dragged slot reacts.
        if(GameManagerQuizz.Instance.draggedObject != this)
        {
            return;
        }

        // A pointer position unchanged since MouseDown counts as a tap, and the tile goes straight
        // back to its slot.
        if (Input.mousePosition == oldMousePos)
        {
            EndDrag();
        }
        else if (GameManagerQuizz.Instance.answerFound && QuestionAsker.Instance.isOverred)
        {
            // Released over the question asker: answerFound was set on entering it according to
            // whether this tile is the question's right answer, and it chooses a right or wrong
            // Completion.
            StartCoroutine(GameManagerQuizz.Instance.Completion(true, 2f));
        }
        else if (!GameManagerQuizz.Instance.answerFound && QuestionAsker.Instance.isOverred)
        {
            StartCoroutine(GameManagerQuizz.Instance.Completion(false, 2f));
        }
        else if(GameManagerQuizz.Instance.isDragging && !QuestionAsker.Instance.isOverred)
        {
            // Released elsewhere: the tile tweens over 0.3 s back to the position saved in
            // InitDrag, then EndDrag reparents and resets it.
            LeanTween.move(this.goRT, initPos, 0.3f).setEase(LeanTweenType.easeInOutSine).setOnComplete(EndDrag);
        }
        
        

        


    }

    public void InitDrag()
    {
        if (GameManagerQuizz.Instance.draggedObject != null)
        {
            return;
        }

        transform.SetParent(UIManagerQuizz.Instance.QuizzContainer.transform);
        initPos = goRT.localPosition;
        GameManagerQuizz.Instance.isDragging = true;
        GameManagerQuizz.Instance.draggedObject = this;
        // With raycasts off the tile no longer blocks the pointer, so the question asker
        // underneath can receive the pointer-enter that sets answerFound.
        imgComp.raycastTarget = false;
        SetModeDragged();
    }

    public void MouseDrag()
    {
        if(GameManagerQuizz.Instance.draggedObject != this)
        {
            return;
        }

        transform.position = Input.mousePosition;
    }

    void EndDrag()
    {
        transform.SetParent(initParent.transform);
        goRT.anchoredPosition = Vector2.zero;
        GameManagerQuizz.Instance.isDragging = false;
        GameManagerQuizz.Instance.draggedObject = null;
        imgComp.raycastTarget = true;

        SetModeBasic();
    }
}
