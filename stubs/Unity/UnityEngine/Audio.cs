// Stand-in for UnityEngine's AudioSource and AudioClip: plain, nothing is heard. A playing source
// advances time and stops at the clip's end (or loops).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Settable here and one second by default, unlike Unity, where length is read-only and
        /// follows from the clip's audio data.
        /// </summary>
        public float length { get; set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_PlayOnAwake = true, m_Loop, m_Mute;
        bool m_Playing;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool isPlaying => m_Playing && isActiveAndEnabled;
        public float time { get; set; }
        public void Play() { if (!isActiveAndEnabled || m_Clip == null) return; m_Playing = true; time = 0f; }
        public void Stop() { m_Playing = false; time = 0f; }
        public void Pause() => m_Playing = false;
        void OnEnable() { if (m_PlayOnAwake) Play(); }
        void OnDisable() => m_Playing = false;
        void Update()
        {
            if (!m_Playing || m_Clip == null) return;
            time += Time.deltaTime;
            if (time >= m_Clip.length) { if (m_Loop) time %= m_Clip.length; else Stop(); }
        }
    }
}
