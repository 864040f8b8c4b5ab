// Stand-in for UnityEngine.Video (VideoPlayer, VideoClip): plain, nothing is decoded. Prepare
// completes on a later frame (isPrepared, prepareCompleted), with or without a source; while
// playing, time and clockTime advance with Time.deltaTime; at the end (length: the clip's, else
// DefaultLength) it loops or stops, raising loopPointReached. A prepared video's size is
// DefaultWidth x DefaultHeight.
using System;
using UnityEngine;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }

    public sealed class VideoClip : Object
    {
        public double length { get; set; } = 10.0;
        public double frameRate { get; set; } = 30.0;
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        /// <summary>Length of a video with no clip (a URL source), in seconds.</summary>
        public static double DefaultLength { get; set; } = 10.0;

        [SerializeField] VideoSource m_Source;
        [SerializeField] string m_Url = "";
        [SerializeField] VideoClip m_Clip;
        [SerializeField] bool m_PlayOnAwake = true, m_Loop;
        [SerializeField] float m_PlaybackSpeed = 1f;
        [SerializeField] RenderTexture m_TargetTexture;
        bool m_Preparing, m_Playing, m_Paused;
        double m_Time;

        public event EventHandler prepareCompleted, loopPointReached, started;

        public string url { get => m_Url; set { if (m_Url == value) return; m_Url = value; m_Source = VideoSource.Url; ResetMedia(); } }
        public VideoClip clip { get => m_Clip; set { if (m_Clip == value) return; m_Clip = value; m_Source = VideoSource.VideoClip; ResetMedia(); } }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool isLooping { get => m_Loop; set => m_Loop = value; }
        public float playbackSpeed { get => m_PlaybackSpeed; set => m_PlaybackSpeed = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public bool isPrepared { get; private set; }
        public bool isPlaying => m_Playing && !m_Paused;
        public bool isPaused => m_Paused;
        public double length => m_Clip != null ? m_Clip.length : DefaultLength;
        public double frameRate => m_Clip != null ? m_Clip.frameRate : 30.0;
        /// <summary>0 until prepared, then DefaultWidth x DefaultHeight.</summary>
        public uint width => isPrepared ? DefaultWidth : 0;
        public uint height => isPrepared ? DefaultHeight : 0;
        /// <summary>Size of a prepared video, in pixels.</summary>
        public static uint DefaultWidth { get; set; } = 1280;
        public static uint DefaultHeight { get; set; } = 720;
        public double time { get => m_Time; set => m_Time = Math.Max(0.0, Math.Min(value, length)); }
        public double clockTime => m_Time;
        public long frame { get => (long)(m_Time * frameRate); set => time = value / frameRate; }
        public void SetDirectAudioMute(ushort trackIndex, bool mute) { }

        void ResetMedia() { isPrepared = false; m_Preparing = false; m_Playing = false; m_Paused = false; m_Time = 0; }

        /// <summary>Prepares on a later frame (the object must be active): then isPrepared is set and prepareCompleted raised.</summary>
        public void Prepare() { if (!isPrepared) m_Preparing = true; }
        /// <summary>Plays (preparing first if needed); time advances with Time.deltaTime once prepared.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled) return;
            if (!isPrepared) m_Preparing = true;
            bool wasPlaying = isPlaying;
            m_Playing = true; m_Paused = false;
            if (isPrepared && !wasPlaying) started?.Invoke(this);
        }
        public void Pause() { if (!isPrepared) m_Preparing = true; m_Playing = true; m_Paused = true; }
        public void Stop() { m_Playing = false; m_Paused = false; m_Preparing = false; isPrepared = false; m_Time = 0; }

        void OnEnable() { if (m_PlayOnAwake) Play(); }
        void OnDisable() => Stop();
        void Update()
        {
            if (m_Preparing && !isPrepared)
            {
                m_Preparing = false;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
                if (isPlaying) started?.Invoke(this);
                return;
            }
            if (!isPrepared || !isPlaying) return;
            m_Time += Time.deltaTime * m_PlaybackSpeed;
            if (m_Time < length) return;
            if (m_Loop) { m_Time %= length; loopPointReached?.Invoke(this); }
            else { m_Time = length; m_Playing = false; loopPointReached?.Invoke(this); }
        }
    }
}
