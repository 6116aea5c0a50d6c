/*
 * Drives the karaoke stage UI from the game manager's launch, play, pause and reset events. Launch
 * shows the singers and shadows of the chosen song, selects that song's curtain clip, starts the
 * repeating record-button animation and may open the intro pop-in. Play and pause start and stop a
 * coroutine that writes the song stopwatch as minutes and seconds. Pausing while recording plays
 * the curtain clip backwards. When a curtain clip ends at its target time, the handler either
 * calls StartStopAudioRecording(true) or restarts the record animation and calls
 * OpenClosePopUpListenBack(false). Reset restores the buttons, the time text and the curtain
 * positions.
 */
namespace Assets.Scripts.Karaoke
{
    using System;
    using UnityEngine;
    using TMPro;
    using System.Collections;
    using UnityEngine.UI;

    public class UIManagerKaraoke : MonoBehaviour
    {
        #region - Vars -
        #region - Intro Manager -
        public Transform popinIntro;
        /// <summary>
        /// The pop-in's children, one per intro page, collected in Awake in child order; introIndex
        /// marks the visible one.
        /// </summary>
        GameObject[] introTexts;
        int introIndex;
        #endregion
        #region - Curtain Informations -
        private const string KARAOKE_SCENE_NAME = "Karaoke";
        [Space]
        [Header("Singer Container")]
        [SerializeField]
        Transform singersContainer;
        [SerializeField]
        Transform singersShadowContainer;
        private const string SINGER_CONTAINER_SONG_STRING = "SingerContainerSong";
        private const string SINGER_SHADOW_SONG_STRING = "SingerShadowSong";

        [Space]
        [Header("Curtain Animation")]
        [SerializeField]
        Animation curtainsAnimation;
        private const string OPEN_CURTAINS_ANIM = "OpenCurtainsSong";
        private string currentCurtainAnim;
        /// <summary>
        /// Clip time that marks the end of the current play: the clip length going forward, 0 going
        /// backward.
        /// </summary>
        private float animTimeToReach;
        [SerializeField]
        RectTransform leftCurtainRT;
        /// <summary>
        /// Saved in Start so ResetCallBack can snap the curtains back to where they began.
        /// </summary>
        private Vector3 leftCurtainInitPos;
        [SerializeField]
        RectTransform rightCurtainRT;
        private Vector3 rightCurtainInitPos;
        #endregion
        #region - Manage Time Text -
        [Space]
        [Header("Player Time")]
        [SerializeField]
        TextMeshProUGUI _timeSong;
        const string BASE_TIME_TEXT_STRING = "00 : 00";
        IEnumerator myUpdateTimeTextCoroutine;
        #endregion
        #region - Manage Record Button -
        [Space]
        [Header("Record Button")]
        [SerializeField]
        UtilsLib.ButtonSwapSprite RecordButton;
        [SerializeField]
        Animation recordButtonJA;
        [SerializeField]
        Image imageJA;
        [SerializeField]
        [Range(0,60)]
        private int waitTimeJA;
        IEnumerator myRecordButtonJACoroutine;
        #endregion

        #region - Reset & Play -
        [SerializeField]
        UtilsLib.ButtonSwapSprite PlayButton;
        [SerializeField]
        Button resetButton;
        /// <summary>
        /// Tolerance, in seconds of clip time, used by CheckApproximateAnimEnded.
        /// </summary>
        float checkApproximateValue = 0.2f;
        #endregion
        #endregion

        #region - MonoBehaviours -
        #region - Static Managing -
        public static UIManagerKaraoke Instance { get { return instance; } }
        static UIManagerKaraoke instance = null;

        #endregion
        #region - Getters/Setters -
        public bool isCurtainsAnimationPlaying { get { return curtainsAnimation.isPlaying; } }
       #endregion

        void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;

            // Instantiate the texts list
            introTexts = new GameObject[popinIntro.childCount];

            for (int childIndex = 0; childIndex < popinIntro.childCount; childIndex++)
            {
                introTexts[childIndex] = popinIntro.GetChild(childIndex).gameObject;
            }
        }

        // Start is called before the first frame update
        public void Start()
        {
            _timeSong.text = BASE_TIME_TEXT_STRING;

            // One enumerator is created here and reused: StartCoroutine and StopCoroutine with it
            // resume and pause the same loop, which rereads the stopwatch every frame.
            myUpdateTimeTextCoroutine = UpdateTimeTextCoroutine();

            // These listeners need GameManagerKaraoke.Instance to be set when this Start runs.
            GameManagerKaraoke.Instance.playEvent .AddListener(PlayCallBack);
            GameManagerKaraoke.Instance.pauseEvent.AddListener(StopCallBack);
            GameManagerKaraoke.Instance.resetEvent.AddListener(ResetCallBack);
            GameManagerKaraoke.Instance.launchEvent.AddListener(LaunchCallBack);

            UtilsLib.SwapSprite(RecordButton, UtilsLib.ON);

            leftCurtainInitPos = leftCurtainRT.anchoredPosition;
            rightCurtainInitPos = rightCurtainRT.anchoredPosition;

            DisplayHideResetButton(false);
        }

        #region - Intro Managing -
        public void LaunchCallBack(int pSelectedSong)
        {
            _timeSong.text = BASE_TIME_TEXT_STRING;

            ActivateRightSprite(pSelectedSong, singersContainer);
            ActivateRightSprite(pSelectedSong, singersShadowContainer, true);

            // Song 2 selects the clip "OpenCurtainsSong2", which must exist in curtainsAnimation
            // under that name.
            currentCurtainAnim = OPEN_CURTAINS_ANIM + pSelectedSong;
            SetActiveRecordButtonJA(true);

            // Only display the intro menu when arriving from reading instructions
            if (GlobalDatas.Instance != null && GlobalDatas.Instance.previousScene != KARAOKE_SCENE_NAME)
            {
                popinIntro.parent.gameObject.SetActive(true);
            }
        }

        public void ActivateRightSprite(int pSelectedSong , Transform pContainerInvolved , bool isShadowContainer = false)
        {
            foreach(Transform lChild in pContainerInvolved)
            {
                string lString = lChild.name;
                // Only the last character of a child name is read, so names must end in a digit
                // and only songs 0 to 9 can match; "SingerContainerSong3" matches song 3, and a
                // name ending in a non-digit makes Convert.ToInt32 throw.
                if ( Convert.ToInt32(lString.Substring(lString.Length - 1)) == pSelectedSong)
                {
                    lChild.gameObject.SetActive(true);

                    if(isShadowContainer)
                    {
                        Image lImage = lChild.GetComponent<Image>();
                        // Shadows keep their color but get an alpha of 0.66.
                        lImage.color = new Color(lImage.color.r, lImage.color.g, lImage.color.b, 0.66f);
                    }
                }
                else
                    lChild.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Will switch to the next intro if there's more, else, it will deactivate the property
        /// </summary>
        public void OnIntroScreenTouched()
        {
            // With three pages, the first two touches move to pages 2 and 3, and the third closes
            // the pop-in and resets it for the next launch.
            if(introTexts.Length - 1 == introIndex)
            {
                popinIntro.parent.gameObject.SetActive(false);
                ResetIntroMenu();
            }
            else
            {
                introTexts[introIndex].SetActive(false);
                introTexts[introIndex + 1].SetActive(true);

                introIndex++;
            }
        }
        /// <summary>
        /// Reset the intro menu, and set up everything for the next time call
        /// </summary>
        void ResetIntroMenu()
        {
            introIndex = 0;
            // Leaves only the first page visible so the next opening starts there.
            introTexts[0].SetActive(true);
            for (int i = 1; i < introTexts.Length; i++)
            {
                introTexts[i].SetActive(false);
            }
        }

        #endregion
        #region - Play & Reset -
        /// <summary>
        /// Set to the active object when launching or resume the song
        /// </summary>
        public void PlayCallBack()
        {
            UtilsLib.SwapSprite (PlayButton , UtilsLib.ON);
            // Resumes the shared time enumerator instead of starting a second loop.
            StartCoroutine(myUpdateTimeTextCoroutine);

            DisplayHideResetButton(true);
        }

        /// <summary>
        /// Set to the active object when stopping the song
        /// </summary>
        public void StopCallBack()
        {
            UtilsLib.SwapSprite (PlayButton , UtilsLib.OFF);
            StopCoroutine(myUpdateTimeTextCoroutine);

            DisplayHideResetButton(false);

            // Finishes the recording while the song fades out, closes the curtains by playing the clip
            // backwards and swaps the record sprite to "on". Because isRecording is cleared here,
            // OnEndCurtainsAnimation takes its non-recording branch when that clip ends and opens the
            // listen-back pop-in, unless the flag is set again first.
            if (AudioRecorder.Instance.isRecording)
            {
                PlayOpenCurtainsAnim(false, true);
                AudioRecorder.Instance.StartStopAudioRecording(false);
                AudioRecorder.Instance.isRecording = false;
            }
        }

        /// <summary>
        /// Set to the active object when reseting the song
        /// </summary>
        public void ResetCallBack()
        {
            UtilsLib.SwapSprite (PlayButton, UtilsLib.OFF);
            UtilsLib.SwapSprite (RecordButton, UtilsLib.ON);
            _timeSong.text = BASE_TIME_TEXT_STRING;
            // The enumerator is kept, so the next play resumes the same loop, which then shows the
            // current stopwatch value.
            StopCoroutine(myUpdateTimeTextCoroutine);

            leftCurtainRT.anchoredPosition = leftCurtainInitPos;
            rightCurtainRT.anchoredPosition = rightCurtainInitPos;
            DisplayHideResetButton(false);
        }

        #region Record Button JA
        IEnumerator AnimationRecordButtonCoroutine()
        {
            recordButtonJA.Play();
            // When the wait ends, SetActiveRecordButtonJA(true) replaces this coroutine with a new
            // one stored in the same field, so the animation repeats every waitTimeJA seconds until
            // it is switched off; a wait of 0 lasts one frame.
            yield return new WaitForSeconds(waitTimeJA);

            SetActiveRecordButtonJA(true);
            yield return null;
        }
        public void SetActiveRecordButtonJA(bool pActivate)
        {
            imageJA.gameObject.SetActive(pActivate);

            if (pActivate)
            {
                if (myRecordButtonJACoroutine != null) StopCoroutine(myRecordButtonJACoroutine);
                myRecordButtonJACoroutine = AnimationRecordButtonCoroutine();
                StartCoroutine(myRecordButtonJACoroutine);
            }
            else
            {
                // Stops the chain's current coroutine, the one the field holds.
                StopCoroutine(myRecordButtonJACoroutine);
            }
        }

        #endregion

        #region - Open Curtains Anim -
        /// <summary>
        /// Called at each new launch to reinit the curtain properties to match the given song
        /// </summary>
        public void PlayOpenCurtainsAnim(bool pForward , bool pSpecial = false)
        {
            // A request made while the clip is still playing is ignored, although pSpecial still
            // swaps the sprite.
            if (!isCurtainsAnimationPlaying)
            {
                // Forward plays from 0 at speed 1 toward the clip length; backward starts at the
                // length with speed -1 and runs toward 0, so with a 1.5 s clip the target is 1.5
                // or 0.
                curtainsAnimation[currentCurtainAnim].time = pForward ? 0 : curtainsAnimation[currentCurtainAnim].length;
                curtainsAnimation[currentCurtainAnim].speed = pForward ? 1 : -1;

                animTimeToReach = pForward ? curtainsAnimation[currentCurtainAnim].length : 0;

                curtainsAnimation.Play(currentCurtainAnim);
            }

            if (pSpecial)
                UtilsLib.SwapSprite(RecordButton, UtilsLib.ON);
        }

        /// <summary>
        /// Called from the curtain animation, checks the animation really reached its end because animation.IsPlaying can be not reliable sometimes
        /// </summary>
        public void OnEndCurtainsAnimation()
        {
            if (CheckApproximateAnimEnded())
            {
                if (AudioRecorder.Instance.isRecording)
                {
                    // Display shut down the record button sprite 
                    print("Mixeries");
                    UtilsLib.SwapSprite(RecordButton, UtilsLib.OFF);
                    AudioRecorder.Instance.StartStopAudioRecording(true);
                }
                else
                {
                    SetActiveRecordButtonJA(true);
                    GameManagerKaraoke.Instance.OpenClosePopUpListenBack(false);
                }
            }
        }
        public bool CheckApproximateAnimEnded()
        {
            // A target of 1.5 and a time of 1.42 differ by 0.08 and count as ended; a time of 0.7
            // does not.
            if (Math.Abs(animTimeToReach - curtainsAnimation[currentCurtainAnim].time) < checkApproximateValue)
            {
                return true;
            }
            return false;
        }
        #endregion
        #endregion

        #region - Time Text Manager -
        IEnumerator UpdateTimeTextCoroutine()
        {
            while(true)
            {
                // TimeSpan.Minutes runs from 0 to 59 and hours are not shown, so 83 s reads "01 :
                // 23".
                TimeSpan lStopWatch = AudioManager.Instance.songStopWatch.Elapsed;
                _timeSong.text = CorrectText(lStopWatch.Minutes) + " : " + CorrectText(lStopWatch.Seconds);

                yield return null;
            }
        }
        /// <summary>
        /// Pads the given value with a leading zero when it has a single digit
        /// </summary>
        string CorrectText(int lGivenValue)
        {
            if (lGivenValue < 10)
                return "0" + lGivenValue;
            else
                return lGivenValue.ToString();
        }
        #endregion
        #endregion

        public void DisplayHideResetButton(bool value)
        {
            // Shown while playing, and hidden at start, on pause and on reset.
            resetButton.gameObject.SetActive(value);
        }

    }
}
