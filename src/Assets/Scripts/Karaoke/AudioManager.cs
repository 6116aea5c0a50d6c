/*
 * Plays the chosen song, tracks its progress and builds the replay of a recorded take.
 * GameManagerKaraoke's events drive song playback: launch picks the clip, play starts or resumes
 * it with a fade-in, pause fades it out and then pauses, and reset stops everything. A Stopwatch,
 * not the audio time, decides when the song has ended; one coroutine polls it while another
 * updates the progress slider. When AudioRecorder stops recording it calls CreateAudioClipReplay,
 * and the replay methods then play, pause, stop or mix those clips into a saved WAV.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using DG.Tweening;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Karaoke
{
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake; any later copy destroys its own GameObject, so Instance keeps
        /// pointing at the first one.
        /// </summary>
        private static AudioManager instance = null;

        public static AudioManager Instance
        {
            get
            {
                return instance;
            }
        }

        #region SongAudioClipsGestion
        [SerializeField]
        List<AudioClip> _allSongs;

        [SerializeField]
        public AudioSource audioSourceSong;

        AudioSource _audioSourceSinger;

        /// <summary>
        /// Runs only while the song is audible; CheckEndSongCoroutine compares its elapsed seconds
        /// with currentMusicLength to detect the end of the song.
        /// </summary>
        public Stopwatch songStopWatch = new Stopwatch();

        public AudioSource audioSourceSongReplay, audioSourceRecordReplay;

        [HideInInspector]
        public AudioClip audioReplay;

        public float currentMusicLength;

        /// <summary>
        /// Kept in a field so StopCoroutine can pause it and a later StartCoroutine resumes the
        /// same enumerator where it stopped; it is replaced by a new one after it finishes.
        /// </summary>
        IEnumerator myCheckEndMusicCoroutine;

        /// <summary>
        /// Seconds between end-of-song checks, so the end is noticed up to this long after the
        /// stopwatch passes the clip length.
        /// </summary>
        [SerializeField]
        float frequencyCheck;
        #endregion

        #region SliderGestion
        [Range(0f, 2f), SerializeField]
        float fadeSongDuration;

        [Space, Header("Player Slider "), SerializeField]
        Slider _playerSlider;


        float _progressSlider;

        IEnumerator myPlayerSliderCoroutine;

        #endregion


        #region RecordingGestion

        AudioClip recordedFromSongClip;

        float[] recordedSampleFromClip = new float[0];


        Stopwatch replayStopWatch;

        [SerializeField]IEnumerator myCheckReplayEndedCoroutine;

        public bool isPlayingBack;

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

        void Start()
        {
            audioReplay = null;

            replayStopWatch = new Stopwatch();
            myCheckReplayEndedCoroutine = CheckReplayEndedCoroutine();

            audioSourceSong.volume = 1f;
            GameManagerKaraoke.Instance.playEvent.AddListener(PlayCallBack);
            GameManagerKaraoke.Instance.pauseEvent.AddListener(StopCallBack);
            GameManagerKaraoke.Instance.resetEvent.AddListener(ResetCallBack);
            GameManagerKaraoke.Instance.launchEvent.AddListener(LaunchCallBack);

            // The music half of the replay plays at 0.35 volume, while the microphone source keeps
            // the volume it already has.
            audioSourceSongReplay.volume = 0.35f;

          
        }

        /// <summary>
        /// Each frame sets the slider to the fraction of the clip already played, e.g. 30 s into a
        /// 120 s clip gives 0.25; it never ends on its own and is stopped by pause or reset.
        /// </summary>
        IEnumerator UpdatePlayerSliderCoroutine()
        {
            while (true)
            {
                _progressSlider = audioSourceSong.time / audioSourceSong.clip.length;
                _playerSlider.value = _progressSlider;
                yield return null;
            }
        }

        /// <summary>
        /// pFade true fades in: the volume is forced to 0 and tweened to 1. pFade false fades from
        /// 1 to 0 and calls TweenPauseComplete only when the tween completes, so the song keeps
        /// playing during the fade.
        /// </summary>
        void FadeSongTween(bool pFade,float pFadeDuration)
        {

            float l_fade = (pFade) ? 1 : 0;
            audioSourceSong.volume = (pFade) ? 0 : 1;

                       
            TweenCallback tweenCallback = null;
           if(!pFade)
            tweenCallback = TweenPauseComplete;

            audioSourceSong.DOFade(l_fade, pFadeDuration).OnComplete(tweenCallback);
        }

        /// <summary>
        /// Finishes a pause after the fade-out: halts the audio, the stopwatch and both coroutines,
        /// then pauses the subtitles and countdown through KaraokePlayer.
        /// </summary>
        void TweenPauseComplete()
        {
            audioSourceSong.Pause();
            songStopWatch.Stop();
            StopCoroutine(myCheckEndMusicCoroutine);
            StopCoroutine(myPlayerSliderCoroutine);
            KaraokePlayer.Instance.StartStopKaraoke(false);
        }

        /// <summary>
        /// indexLaunchedSong is 1-based, so song 1 selects _allSongs[0]. A fresh end-check
        /// enumerator is made here so the check for the new song starts from the beginning.
        /// </summary>
        public void LaunchCallBack(int indexLaunchedSong)
        {
            audioSourceSong.clip = _allSongs[indexLaunchedSong-1];
            currentMusicLength = this.audioSourceSong.clip.length;
            myCheckEndMusicCoroutine = CheckEndSongCoroutine();
        }

        /// <summary>
        /// A non-zero audio time means the song was paused, so it is resumed rather than restarted.
        /// The end-check coroutine resumes its existing enumerator, while the slider coroutine gets
        /// a new one on each call.
        /// </summary>
        public void PlayCallBack()
        {
            songStopWatch.Start();    

            if (audioSourceSong.time != 0)
            {
                audioSourceSong.UnPause();
            }
            else
            {

                this.audioSourceSong.Play();
            }


            FadeSongTween(true, fadeSongDuration);

            StartCoroutine(myCheckEndMusicCoroutine);

             myPlayerSliderCoroutine = UpdatePlayerSliderCoroutine();
            StartCoroutine(myPlayerSliderCoroutine);

            
        }

        public void StopCallBack()
        {
            FadeSongTween(false, fadeSongDuration);

        }

        /// <summary>
        /// Rewinds the stopwatch and the audio to zero. The null checks cover a reset that comes
        /// before the song was ever played.
        /// </summary>
        public void ResetCallBack()
        {
            songStopWatch.Reset();
            this.audioSourceSong.Stop();

            if (myPlayerSliderCoroutine != null)
                StopCoroutine(myPlayerSliderCoroutine);
            if (myCheckEndMusicCoroutine != null)
                StopCoroutine(myCheckEndMusicCoroutine);
            _progressSlider = 0;
            _playerSlider.value = 0;
        }

        /// <summary>
        /// Once the stopwatch passes the clip length, it first ends any active recording, so the
        /// take is built from the song's state before ResetKaraoke stops it. It then stores a fresh
        /// enumerator for the next play and exits.
        /// </summary>
        IEnumerator CheckEndSongCoroutine()
        {

            while (true)
            {
                yield return new WaitForSeconds(frequencyCheck);

                if (songStopWatch.Elapsed.TotalSeconds > currentMusicLength)
                {
                    if (AudioRecorder.Instance.isRecording)
                        AudioRecorder.Instance.ManageRecording();

                    GameManagerKaraoke.Instance.ResetKaraoke();

                    myCheckEndMusicCoroutine = CheckEndSongCoroutine();
                    yield break;
                }


            }
        }


        /// <summary>
        /// Copies pTotalSamples frames of the song, starting at frame pStartSample, into a new clip
        /// at UtilsLib.frequencyScene and pairs it with the microphone clip on the two replay
        /// sources. The buffer is interleaved, so its size is frames times channels, e.g. 1000
        /// frames of a stereo song need 2000 floats.
        /// </summary>
        public void CreateAudioClipReplay(int pTotalSamples, int pStartSample, AudioClip pAudioClipMicrophone)
        {
            replayStopWatch.Reset();

            recordedSampleFromClip = new float[pTotalSamples * this.audioSourceSong.clip.channels];
            this.audioSourceSong.clip.GetData(recordedSampleFromClip, pStartSample);

            audioReplay = AudioClip.Create("RecordedMusicFromClip", pTotalSamples, this.audioSourceSong.clip.channels, UtilsLib.frequencyScene, false);
            audioReplay.SetData(recordedSampleFromClip, 0);

            audioSourceRecordReplay.clip = pAudioClipMicrophone;
            audioSourceSongReplay.clip = audioReplay;

        }

        /// <summary>
        /// Mixes the microphone take with the song excerpt using Combine and writes the result
        /// through SavWav.Save; nothing happens unless both replay clips are set.
        /// </summary>
        public void SaveAudioClipsReplay()
        {
            if (audioSourceRecordReplay.clip != null && audioSourceSongReplay.clip)
            {
                AudioClip myClip = Combine(audioSourceRecordReplay.clip, audioSourceSongReplay.clip);

                SavWav.Save("QuelquesMixeries", myClip);
            }
        }

        /// <summary>
        /// true starts or resumes both replay sources, the stopwatch and the end-check coroutine,
        /// but only when CheckIfRecorded finds both clips, and isPlayingBack is left unchanged when
        /// there is nothing to play. false pauses all of them.
        /// </summary>
        public void PlayPauseReplay(bool pBool)
        {
            if (pBool)
            {
                if (CheckIfRecorded())
                {
                    isPlayingBack = pBool;
                    replayStopWatch.Start();
                    StartCoroutine(myCheckReplayEndedCoroutine);
                    audioSourceSongReplay.Play();
                    audioSourceRecordReplay.Play();
                }

            }
            else
            {
                isPlayingBack = pBool;
                replayStopWatch.Stop();
                StopCoroutine(myCheckReplayEndedCoroutine);
                audioSourceSongReplay.Pause();
                audioSourceRecordReplay.Pause();
            }
        }

        /// <summary>
        /// Clearing both clips makes CheckIfRecorded false until a new recording calls
        /// CreateAudioClipReplay.
        /// </summary>
        public void StopReplay()
        {

            isPlayingBack = false;
            if (myCheckReplayEndedCoroutine != null)
                StopCoroutine(myCheckReplayEndedCoroutine);
            audioSourceSongReplay.Stop();
            audioSourceSongReplay.clip = null;
            audioSourceRecordReplay.Stop();
            audioSourceRecordReplay.clip = null;

        }


        /// <summary>
        /// Loops only while GameManagerKaraoke.isPlayingBack is true, which StartStopKaraokeReplay
        /// sets before calling PlayPauseReplay. When the stopwatch passes the length of the song
        /// replay, it stops both sources, rewinds the stopwatch, stores a fresh enumerator for the
        /// next replay and tells GameManagerKaraoke that the replay ended.
        /// </summary>
        IEnumerator CheckReplayEndedCoroutine()
        {
            replayStopWatch.Start();
            if (GameManagerKaraoke.Instance.isPlayingBack)
                replayStopWatch.Start();

            else replayStopWatch.Stop();

            while (GameManagerKaraoke.Instance.isPlayingBack)
            {
                if (replayStopWatch.Elapsed.TotalSeconds > audioSourceSongReplay.clip.length)
                {
                    audioSourceRecordReplay.Stop();
                    audioSourceSongReplay.Stop();
                    replayStopWatch.Reset();

                    myCheckReplayEndedCoroutine = CheckReplayEndedCoroutine();

                    GameManagerKaraoke.Instance.CallBackEndReplay();
                    yield break;
                }

                yield return null;
            }
        }


        public bool CheckIfRecorded()
        {
            if (this.audioSourceSongReplay.clip != null && this.audioSourceRecordReplay.clip != null)
            {
                return true;
            }
            else return false;
        }




        /// <summary>
        /// Returns null for a null or empty array, and also when every clip in it is null.
        /// </summary>
        public static AudioClip Combine(params AudioClip[] clips)
        {
            if (clips == null || clips.Length == 0) return null;

            // The mix is stereo at 44100 Hz and lasts as long as the longest clip.
            int length = 0;
            for (int i = 0; i < clips.Length; i++)
            {
                if (clips[i] == null) continue;
                // Each clip's frame count is rescaled to the scene rate and doubled for two
                // channels, e.g. 1000 frames at half the scene rate become 2000 frames, which is
                // 4000 floats; the long cast keeps the product from overflowing int.
                length = System.Math.Max(length, (int)((long)clips[i].samples * UtilsLib.frequencyScene / clips[i].frequency) * 2);

            }

            float[] data = new float[length];

            for (int i = 0; i < clips.Length; i++)
            {
                if (clips[i] == null) continue;

                float[] buffer = new float[clips[i].samples * clips[i].channels];

                clips[i].GetData(buffer, 0);
                // Adds the clip's sample at the same time to each channel; a mono clip feeds both.
                for (int j = 0; j < length; j++)
                {
                    // Maps output frame j / 2 back to the clip's own rate, rounding down; the
                    // check on the next line leaves the tail of the mix silent for clips shorter
                    // than the longest one.
                    long frame = (long)(j / 2) * clips[i].frequency / UtilsLib.frequencyScene;
                    if (frame < clips[i].samples) data[j] += buffer[frame * clips[i].channels + j % 2 % clips[i].channels];
                }
            }

            if (length == 0) return null;

            // length / 2 is the frame count because data holds two interleaved channels.
            AudioClip result = AudioClip.Create("Combine", length / 2, 2, UtilsLib.frequencyScene, false);

            result.SetData(data, 0);
            return result;
        }
    }
}
