/*
 * Holds the karaoke state machine and broadcasts its changes as UnityEvents that AudioManager,
 * AudioRecorder and KaraokePlayer subscribe to in their Start. PlayPauseKaraoke moves between
 * iddle, Playing and Paused and fires play or pause. ResetKaraoke fires reset and returns to
 * iddle. LaunchKaraokeGame fires launch with the chosen song number and shows the game panel. It
 * also swaps UI panels, drives the listen-back popup and its replay button, and runs the exit
 * confirmation popup, which pauses or resumes the song as it opens or closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;


namespace Assets.Scripts.Karaoke
{
    #region  EVENTS CLASSES
    [HideInInspector]
    [Serializable]
    public class MyPlayEvent : UnityEvent
    {
    }

    [HideInInspector]
    [Serializable]
    public class MyPauseEvent : UnityEvent
    {
    }

    [HideInInspector]
    [Serializable]
    public class MyResetEvent : UnityEvent
    {
    }

    /// <summary>
    /// Carries the 1-based song number picked in LaunchKaraokeGame.
    /// </summary>
    [HideInInspector]
    [Serializable]
    public class MyLaunchEvent : UnityEvent<int>
    {
    }
    #endregion





    /// <summary>
    /// public void FuncName(params)
    /// private void FuncNameCallBack(params)
    /// private IEnumator FuncNameCoroutine
    /// </summary>
    public class GameManagerKaraoke : MonoBehaviour
    {
        static GameManagerKaraoke instance = null;

        public static GameManagerKaraoke Instance
        {
            get
            {
                return instance;
            }
        }



        #region EVENTS DECLARATION

        [HideInInspector]
        public MyPlayEvent playEvent;

        [HideInInspector]
        public MyPauseEvent pauseEvent;

        [HideInInspector]
        public MyResetEvent resetEvent;

        [HideInInspector]
        public MyLaunchEvent launchEvent;

        #endregion


        [SerializeField]
        List<GameObject> _allPanels;

        [SerializeField]
        Vector3 m_offsetPanel;


        [HideInInspector]
        public GameState currentGameState;

        /// <summary>
        /// Ignored while the curtain animation plays. iddle and Paused both fire play and move to
        /// Playing; Playing fires pause and moves to Paused. The event runs before the state
        /// changes, so listeners still see the old state.
        /// </summary>
        public void PlayPauseKaraoke()
        {
            if (UIManagerKaraoke.Instance.isCurtainsAnimationPlaying) return;
            switch (currentGameState)
            {
                case GameState.iddle:
                    playEvent.Invoke();
                    currentGameState = GameState.Playing;
                    break;

                case GameState.Playing:
                    pauseEvent.Invoke();
                    currentGameState = GameState.Paused;
                    break;

                case GameState.Paused:
                    playEvent.Invoke();
                    currentGameState = GameState.Playing;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the song number from the last character of the clicked object's name, e.g. a
        /// button named Song3 launches song 3. Only one digit is read, and a non-digit makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public void LaunchKaraokeGame()
        {
            //event singing started

            string unametxt = EventSystem.current.currentSelectedGameObject.name;
            unametxt = unametxt.Substring(unametxt.Length - 1);
            int val = Convert.ToInt32(unametxt);

            launchEvent.Invoke(val);
            SwitchPanel("GamePanel");
        }

        /// <summary>
        /// Shows the panel whose name matches exactly, placed at the anchor origin, and hides every
        /// other panel at m_offsetPanel; an unknown name hides them all.
        /// </summary>
        public void SwitchPanel(string chosenPanel)
        {
            foreach (var pan in _allPanels)
            {
                RectTransform rt = pan.GetComponent<RectTransform>();

                if (pan.name == chosenPanel)
                {
                    print(pan.name);
                    rt.gameObject.SetActive(true);
                    rt.anchoredPosition = Vector3.zero;
                }
                else
                {
                    rt.gameObject.SetActive(false);
                    rt.anchoredPosition = m_offsetPanel;
                }
            }
        }

        public void ResetKaraoke()
        {
            resetEvent.Invoke();
            currentGameState = GameState.iddle;
        }

        /// <summary>
        /// From Playing, the confirmation popup opens and pauses the song. From Paused,
        /// ManageExitConfirmation(false) resets at once and returns to the choice panel.
        /// </summary>
        public void ExitKaraoke()
        {
            if (currentGameState == GameState.iddle)
            {
                ResetKaraoke();
                SwitchPanel("ChoicePanel");
            }
            else if (currentGameState == GameState.Playing) ManageExitConfirmation(true);
            else if (currentGameState == GameState.Paused) ManageExitConfirmation(false);
        }



        #region POPUP LISTEN BACK


        //UTILS
        const string OPEN_POPUP_LISTEN_BACK = "OpenPopUpListenBack";
        const string CLOSE_POPUP_LISTEN_BACK = "ClosePopUpListenBack";

        /// <summary>
        /// Tracks whether the listen-back popup is showing; it flips after each open or close
        /// animation starts.
        /// </summary>
        bool listenBackOpened = false;

        [SerializeField]
        List<GameObject> _allPopUp;

        //CLASSIC DECLARATION
        [SerializeField]
        Animation PopUpListenBackAnimation;

        //OPEN CALLBACK
        public void CallBackPopUpListenBack()
        {
            UtilsLib.SwapSprite(ReplayButton, UtilsLib.ON);
        }

        [SerializeField]
        UtilsLib.ButtonSwapSprite ReplayButton;

        public bool isPlayingBack;

        /// <summary>
        /// Toggles the popup: opening activates its object, while closing stops the replay and
        /// resets the replay button. The animation played depends on the state before the flip.
        /// Closing while the song is paused resets the karaoke, unless closeGame is set, in which
        /// case a scene load has been started instead.
        /// </summary>
        public void OpenClosePopUpListenBack(bool closeGame)
        {
            if (closeGame)
            {
                GlobalDatas.Instance.LoadSceneAsync("Karaoke-AixEnProvence");
            }
            //Panel is deactivated by default
            if (!listenBackOpened)
            {
                PopUpListenBackAnimation.gameObject.SetActive(true);
            }
            else
            {

                AudioManager.Instance.StopReplay();
                CallBackEndReplay();
            }
            PopUpListenBackAnimation.Play(listenBackOpened ? CLOSE_POPUP_LISTEN_BACK : OPEN_POPUP_LISTEN_BACK);

            listenBackOpened = !listenBackOpened;

            if (!closeGame && currentGameState == GameState.Paused && !listenBackOpened)
            {
                ResetKaraoke();
            }
        }

        //STOP START Game
        public void StartStopKaraokeReplay()
        {
            // The flag flips before PlayPauseReplay is called because the replay end check loops
            // only while the flag is true; playing shows the OFF sprite.
            isPlayingBack = !isPlayingBack;
            UtilsLib.SwapSprite(ReplayButton, isPlayingBack ? UtilsLib.OFF : UtilsLib.ON);
            AudioManager.Instance.PlayPauseReplay(isPlayingBack);
        }

        /// <summary>
        /// Runs when a replay finishes or the popup closes, so the next press of the replay button
        /// starts playback again.
        /// </summary>
        public void CallBackEndReplay()
        {
            UtilsLib.SwapSprite(ReplayButton, UtilsLib.ON);
            isPlayingBack = false;
        }

        #endregion


        #region EXIT CONFIRMATION PANEL
        [Space, Header("Exit Confirmation Popup"), SerializeField]
        GameObject m_exitConfirmation;

        [SerializeField]
        Animator m_exitConfirmationAnimator;

        const string DISPLAY_STRING_BOOL = "displayExitConfirmation";

        Vector3 m_exitConfirmationStartPos;

        [SerializeField]
        GameObject m_clickProtectionScreen;

        #endregion

        void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;

        }

        public void Start()
        {

            // Creates the play, pause or reset event if serialization left it unassigned.
            if (playEvent == null)
                playEvent = new MyPlayEvent();
            if (pauseEvent == null)
                pauseEvent = new MyPauseEvent();
            if (resetEvent == null)
                resetEvent = new MyResetEvent();

            // Requests microphone access for AudioRecorder.
            Application.RequestUserAuthorization(UserAuthorization.Microphone);

            // The popup is put back at this position whenever it is dismissed.
            m_exitConfirmationStartPos = m_exitConfirmation.transform.localPosition;

            PopUpListenBackAnimation.gameObject.SetActive(false);

            SwitchPanel("ChoicePanel");
        }

        /// <summary>
        /// When the game is not idle the toggle runs first, so activating from Playing pauses the
        /// song and deactivating from Paused resumes it. With activate false, the popup returns to
        /// its start position, and ResetKaraoke then forces iddle and the choice panel whatever the
        /// toggle did.
        /// </summary>
        public void ManageExitConfirmation(bool activate)
        {
            if (currentGameState != GameState.iddle)
            {
                PlayPauseKaraoke();
            }

            m_clickProtectionScreen.SetActive(activate);
            if (activate == false)
            {
                m_exitConfirmation.transform.localPosition = m_exitConfirmationStartPos;
                ResetKaraoke();
                SwitchPanel("ChoicePanel");
            }
            m_exitConfirmation.SetActive(activate);
            m_exitConfirmationAnimator.SetBool(DISPLAY_STRING_BOOL, activate);
        }


        public void SceneLoader(string desiredScene)
        {
            GlobalDatas.Instance.LoadSceneAsync(desiredScene);
        }


    }
}
