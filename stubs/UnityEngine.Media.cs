// Stand-in for Unity's audio and animation: AudioClip, AudioSource (time advances with the frames),
// Microphone (one device that records the samples the host supplies), Animator (records the states played
// and the bools set) and Animation (clips whose states advance by speed and fire their AnimationEvents).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }
        public bool GetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, buffer, 0, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
            return true;
        }
        public bool SetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(buffer, 0, data, offsetSamples * channels, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        bool paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float time { get; set; }
        public int timeSamples { get { return clip == null ? 0 : (int)(time * clip.frequency); } set { time = (float)value / clip.frequency; } }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { paused = false; isPlaying = clip != null && gameObject.activeInHierarchy; }
        public void Pause() { paused = isPlaying; isPlaying = false; }
        public void UnPause() { if (paused) Play(); }
        public void Stop() { paused = false; isPlaying = false; time = 0; }

        internal void Advance(float deltaTime)
        {
            if (!isPlaying) return;
            time += deltaTime;
            if (time < clip.length) return;
            if (loop) time %= clip.length;
            else Stop();
        }
        void OnDisable() { Stop(); }
    }

    public static class Microphone
    {
        /// <summary>
        /// Always one fixed name, whatever devices the machine has.
        /// </summary>
        public static string[] devices { get { return new[] { "Stand-in microphone" }; } }
        /// <summary>
        /// The clip is filled at once from Host.MicrophoneSamples, and the device name and loop
        /// flag are ignored, whereas Unity records into the clip over time.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            var clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            clip.SetData(Host.MicrophoneSamples, 0);
            return clip;
        }
        public static void End(string deviceName) { }
        /// <summary>
        /// Always reports zero for both, which in Unity means the device takes any frequency.
        /// </summary>
        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }
    }

    public class Animator : Behaviour
    {
        public readonly List<string> playedStates = new List<string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>
        /// Only records the name, and no state machine runs, unlike Unity's Animator.
        /// </summary>
        public void Play(string stateName) { playedStates.Add(stateName); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out var value) && value; }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length;
        public readonly List<AnimationEvent> events = new List<AnimationEvent>();
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float time;
        public float speed = 1f;
        public float length { get { return clip.length; } }
    }

    public class Animation : Behaviour
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        AnimationState playing;
        public AnimationClip clip { get; set; }
        public bool isPlaying { get { return playing != null; } }
        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

        public void AddClip(AnimationClip newClip, string newName)
        {
            states.Add(new AnimationState { clip = newClip, name = newName });
            if (clip == null) clip = newClip;
        }
        public bool Play() { return clip != null && Play(states.First(s => s.clip == clip).name); }
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null) return false;
            if (state.speed >= 0 ? state.time >= state.length : state.time <= 0)
                state.time = state.speed >= 0 ? 0 : state.length;
            playing = state;
            return true;
        }

        internal void Advance(float deltaTime)
        {
            if (playing == null) return;
            var state = playing;
            float from = state.time;
            state.time = Math.Clamp(from + state.speed * deltaTime, 0, state.length);
            bool ended = state.speed >= 0 ? state.time >= state.length : state.time <= 0;
            if (ended) playing = null;
            float to = state.time;
            foreach (var e in state.clip.events.Where(e => state.speed >= 0 ? e.time > from && e.time <= to : e.time < from && e.time >= to).ToList())
                SendMessage(e.functionName);
        }
    }
}
