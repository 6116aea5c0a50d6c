/*
 * Shows the lyrics of the launched song and a countdown before its first line. On launch it
 * fetches the song's lines from KaraokerLoader and deals them alternately to two TextSubtitle
 * objects; play and reset events start or rewind their coroutines. The countdown runs two
 * coroutines timed by frame time. One fills a progress value up to the first line's start, and
 * once only countdownSettedTime seconds remain it starts the other, which shows the whole seconds
 * left. Pausing goes through StartStopKaraoke, which AudioManager calls once its fade-out ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Assets.Scripts.Karaoke
{
    public class KaraokePlayer : MonoBehaviour
    {
        #region SINGLETON

        private static KaraokePlayer instance = null;

        public static KaraokePlayer Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion

        #region MILLISEPARAMETERS

        [Tooltip("It's in Milliseconds !")]
        public float previewTime;

        #endregion






        #region BEGIN EXTINCT
        bool songHasEnded;

        long _nextEreaseTime;


        #endregion END EXTINCT


        #region COUNTDOWN

        /// <summary>
        /// Seconds of numeric countdown shown before the first line.
        /// </summary>
        [SerializeField]
        int countdownSettedTime;

        /// <summary>
        /// StartMilli of the first line, in milliseconds; the lyrics countdown measures its
        /// progress against it.
        /// </summary>
        float startLyricsTime;

        float percentageCountdownSlider;

        IEnumerator myCountdownLyricsCoroutine;




        [SerializeField]
        GameObject countdownLyricsContainer;



        [SerializeField]
        TextMeshProUGUI countdownText;

        /// <summary>
        /// Millisecond point, counted from the start of play, at which the numeric countdown
        /// begins.
        /// </summary>
        float startSecondsTime;

        bool secondsStarted;

        bool lyricsStarted;

        IEnumerator myCountdownSecondsCoroutine;
        #endregion

        #region TEXT SUBTITLES

        List<LineObject> _currentSongLines = new List<LineObject>();

        [Space, Header("TEXT SUBTITLES"), SerializeField]
        TextSubtitle textSubtitle0;

        [SerializeField]
        TextSubtitle textSubtitle1;

        [SerializeField]
        List<string> allSongName = new List<string>();

        #endregion



        #region CALLBACK EVENTS

        /// <summary>
        /// StartStopKaraoke stops the countdown at its end, so the countdown is started only after
        /// that call.
        /// </summary>
        public void PlayCallBack()
        {
            StartStopKaraoke(true);
            StartStopCountdown(true);
        }

        public void ResetCallBack()
        {
            InitCountdown();

            textSubtitle0.SetTextIdle();
            textSubtitle1.SetTextIdle();

            DisplayHideTextSubtitles(false);
        }

        /// <summary>
        /// pSelectedSong is 1-based, matching the index AudioManager uses for the audio clip.
        /// </summary>
        public void LaunchCallBack(int pSelectedSong)
        {
            _currentSongLines = KaraokerLoader.Instance.GetSong(allSongName[pSelectedSong - 1]);

            InitCountdown();
            InitTextSubtitles();
        }
        #endregion

        void Start()
        {
            if (GameManagerKaraoke.Instance != null)
            {
                GameManagerKaraoke.Instance.playEvent.AddListener(PlayCallBack);
                GameManagerKaraoke.Instance.resetEvent.AddListener(ResetCallBack);
                GameManagerKaraoke.Instance.launchEvent.AddListener(LaunchCallBack);
            }

            DisplayHideTextSubtitles(false);
        }

        void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;


        }




        #region COUNTDOWN SYSTEM
        /// <summary>
        /// Needs at least one loaded line. The countdown coroutines are created only when the first
        /// line starts at least countdownSettedTime seconds in; e.g. 3 s with a first line at 10000
        /// ms starts the numeric countdown at 7000 ms. Otherwise the existing enumerator fields are
        /// kept.
        /// </summary>
        public void InitCountdown()
        {
            StartStopCountdown(false);

            startLyricsTime = _currentSongLines[0].StartMilli;

            if (startLyricsTime >= countdownSettedTime * 1000)
            {
                percentageCountdownSlider = 0f;

                secondsStarted = false;
                lyricsStarted = false;

                myCountdownLyricsCoroutine = CountdownLyricsCoroutine();

                myCountdownSecondsCoroutine = CountdownSecondsCoroutine();
                startSecondsTime = startLyricsTime - countdownSettedTime * 1000;
            }

            countdownLyricsContainer.SetActive(true);
            countdownText.gameObject.SetActive(false);
        }


        /// <summary>
        /// Does nothing once the lyrics countdown has finished, or when it was never created. The
        /// seconds coroutine is resumed or paused only after it has started, because until then the
        /// lyrics coroutine is what launches it.
        /// </summary>
        public void StartStopCountdown(bool pState)
        {
            if (!lyricsStarted && myCountdownLyricsCoroutine != null)
            {
                if (pState)
                {
                    if (myCountdownSecondsCoroutine != null && secondsStarted) StartCoroutine(myCountdownSecondsCoroutine);
                    StartCoroutine(myCountdownLyricsCoroutine);
                }
                else
                {
                    StopCoroutine(myCountdownLyricsCoroutine);
                    if (myCountdownSecondsCoroutine != null && secondsStarted) StopCoroutine(myCountdownSecondsCoroutine);
                }
            }
        }

        /// <summary>
        /// Adds the elapsed milliseconds each frame, so pausing the coroutine freezes the
        /// countdown. The loop ends once the counter passes startLyricsTime and then hides the
        /// countdown container. The seconds coroutine sets secondsStarted in its first frame, so it
        /// is launched only once.
        /// </summary>
        IEnumerator CountdownLyricsCoroutine()
        {
            percentageCountdownSlider = 0f;

            float lPercentage = 0f;

            while (percentageCountdownSlider <= 1f)
            {
                lPercentage += Time.deltaTime * 1000;
                percentageCountdownSlider = lPercentage / startLyricsTime;
                if (lPercentage >= startSecondsTime && !secondsStarted)
                {
                    StartCoroutine(myCountdownSecondsCoroutine);
                }

                yield return null;
            }
            lyricsStarted = true;

            countdownLyricsContainer.SetActive(false);

        }

        /// <summary>
        /// Shows the ceiling of the seconds left, e.g. 2.4 s displays 3, and stops once 0.1 s or
        /// less remain.
        /// </summary>
        IEnumerator CountdownSecondsCoroutine()
        {
            secondsStarted = true;

            float lTime = 0f;
            double timeBeforeLyrics = countdownSettedTime;

            countdownText.gameObject.SetActive(true);

            while (timeBeforeLyrics > 0.1)
            {
                lTime += Time.deltaTime;

                timeBeforeLyrics = countdownSettedTime - lTime;

                countdownText.text = Math.Ceiling(timeBeforeLyrics).ToString();

                yield return null;
            }


            countdownText.gameObject.SetActive(false);

        }



        #endregion



        #region KARAOKE CONTROLLER


        /// <summary>
        /// Always stops the countdown, so a caller that resumes must start it again afterwards, as
        /// PlayCallBack does.
        /// </summary>
        public void StartStopKaraoke(bool pState)
        {
            textSubtitle0.PlayPauseCoroutines(pState);
            textSubtitle1.PlayPauseCoroutines(pState);

            StartStopCountdown(false);
        }

        #endregion




        #region TEXT SUBTITLES


        /// <summary>
        /// Even-indexed lines go to textSubtitle0 and odd ones to textSubtitle1, so the two
        /// alternate through the song in order.
        /// </summary>
        public void InitTextSubtitles()
        {

            textSubtitle0.InitTextSubtitle();

            textSubtitle1.InitTextSubtitle();

            for (int i = 0; i < _currentSongLines.Count; i++)
            {
                if (i % 2 == 0)
                {
                    textSubtitle0.listLineObject.Add(_currentSongLines[i]);
                }
                else
                {
                    textSubtitle1.listLineObject.Add(_currentSongLines[i]);
                }
            }
        }

        public void DisplayHideTextSubtitles(bool pHideDisplay)
        {
            textSubtitle0.DisplayHideTextSubtitle(pHideDisplay);
            textSubtitle1.DisplayHideTextSubtitle(pHideDisplay);
        }

        #endregion

    }
}
