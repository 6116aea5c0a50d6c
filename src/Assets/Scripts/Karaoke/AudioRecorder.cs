/*
 * Records the singer's microphone while the song plays and hands the take to AudioManager.
 * ManageRecording is the toggle. Starting sets isRecording, hides the record button and opens the
 * curtains, and also starts the song if it was not playing. Stopping ends the microphone, builds
 * the replay and pauses the song. StartStopAudioRecording notes the song's frame position at start
 * and at stop, so the matching stretch of music can be copied.
 */
using UnityEngine;

namespace Assets.Scripts.Karaoke
{
    public class AudioRecorder : MonoBehaviour
    {
        #region SINGLETON

        private static AudioRecorder instance = null;

        public static AudioRecorder Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion



        #region RecordingVariables

        /// <summary>
        /// Frame position in the song clip where the take began, and the take's length in frames.
        /// </summary>
        int startSample, totalSample;

        AudioClip recordedMicrophoneAudio;

        int microphoneFrequency;
        string microphoneName;
        int minFreqMic, maxFreqMic;

        public bool isRecording;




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
            microphoneFrequency = UtilsLib.frequencyMicrophone;
            GameManagerKaraoke.Instance.resetEvent.AddListener(ResetCallBack);

            if (Microphone.devices.Length > 0)
            {
                // Only the first listed device is used, and its frequency range is read here.
                microphoneName = Microphone.devices[0];
                Microphone.GetDeviceCaps(microphoneName, out minFreqMic, out maxFreqMic);

            }
        }

        public void ResetCallBack()
        {
            isRecording = false;
        }


        public void StartStopAudioRecording(bool pState)
        {
            if (pState)
            {
                startSample = AudioManager.Instance.audioSourceSong.timeSamples;

                // Records into a looping 400-second buffer at UtilsLib.frequencyMicrophone.
                recordedMicrophoneAudio = Microphone.Start(microphoneName, true, 400, microphoneFrequency);

            }
            else
            {
                int stopSample;
                // A song that is not playing, whether paused or finished, counts as having reached
                // its last frame; otherwise the current frame ends the take, e.g. start 44100 and
                // stop 441000 give 396900 frames.
                if (AudioManager.Instance.audioSourceSong.isPlaying == false)
                {
                    stopSample = AudioManager.Instance.audioSourceSong.clip.samples;

                }
                else stopSample = AudioManager.Instance.audioSourceSong.timeSamples;

                totalSample = stopSample - startSample;


                Microphone.End(null);

                AudioManager.Instance.CreateAudioClipReplay(totalSample, startSample, recordedMicrophoneAudio);
            }
        }


        public void ManageRecording()
        {
            // Requests are ignored while the curtain animation is playing.
            if (!UIManagerKaraoke.Instance.isCurtainsAnimationPlaying)
            {
                if (GameManagerKaraoke.Instance.currentGameState == GameState.Playing && !isRecording)
                {
                    isRecording = true;
                    UIManagerKaraoke.Instance.SetActiveRecordButtonJA(false);
                    UIManagerKaraoke.Instance.PlayOpenCurtainsAnim(true);
                }
                else if (GameManagerKaraoke.Instance.currentGameState != GameState.Playing && !isRecording)
                {
                    isRecording = true;
                    GameManagerKaraoke.Instance.PlayPauseKaraoke();
                    UIManagerKaraoke.Instance.SetActiveRecordButtonJA(false);
                    UIManagerKaraoke.Instance.PlayOpenCurtainsAnim(true);
                }
                else if (isRecording)
                {
                    // The take is built before PlayPauseKaraoke pauses the song, so its stop
                    // position is read before the pause begins.
                    isRecording = false;

                    StartStopAudioRecording(false);

                    GameManagerKaraoke.Instance.PlayPauseKaraoke();
                    UIManagerKaraoke.Instance.PlayOpenCurtainsAnim(false, true);

                }

            }
        }

    }
}
