/*
 * Holds one question's audio clip, right answer and difficulty. At Start it adds itself to
 * GameManagerQuizz's easy pool when Easy and to the hard pool otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class QuestionElements : MonoBehaviour
{
    public enum Difficulty { Hard, Easy };

    [Header("INITIALISATION")]
    public  AudioClip questionClip;
    public AnswerElements rightAnswer;
    public Difficulty difficulty;

    // Use this for initialization
    void Awake ()
    {
    }

    private void Start()
    {
        if (difficulty == Difficulty.Easy)
        {
            GameManagerQuizz.Instance.myEasyQuestions.Add(this);
        }
        else
        {
            GameManagerQuizz.Instance.myHardQuestions.Add(this);
        }
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
