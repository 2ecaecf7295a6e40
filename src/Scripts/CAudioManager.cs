/*
 * Plays music, sound effects and voice from one object that persists across scene loads. 2D music
 * runs on a single source, driven by a queue of timed fade requests. 3D music uses a pooled
 * source. 2D SFX and voice sources are added to this object and reused, while 3D SFX and voice
 * come from an external pooler. Clips are loaded from Resources on demand and cached per category
 * under the clip's name, and volume and mute are read from CUserCache when playback starts. Awake
 * builds the mixer, caches and lists that the other methods rely on, and Update advances the music
 * queue every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Audio;
using JCore;

/// <summary>
/// Reached as a singleton through Instance. Its 2D music, SFX and voice sources are components on
/// its own GameObject; every 3D source is an object from the shared "AudioSourcePooler".
/// </summary>
public class CAudioManager : MonoBehaviour
{
    /// <summary>
    /// Event type stored per name in m_pDictionaryEvent; listeners receive the string passed to
    /// InvokeAudioEvent.
    /// </summary>
    public class StringUnityAction : UnityEvent<string> { }
    /// <summary>
    /// One queued stretch of 2D music. Music2DUpdate runs its three countdowns in order (fade-in,
    /// play at held volume, fade-out) and dequeues the request once all three are done.
    /// </summary>
    private class MusicRequest
    {
        bool isLoop;
        AudioClip pClip;

        /// <summary>
        /// Only the request at the front of the queue has these timers advanced, so queued requests
        /// keep their full lengths until they reach the front.
        /// </summary>
        JTimer pFadeInTimer;
        JTimer pPlayTimer;
        JTimer pFadeOutTimer;

        /// <summary>
        /// Builds a fade-out-only request for a clip already on the source: fade-in and play start
        /// at zero and only the fade-out countdown is set. For example, StopMusic2D with 2 gives 0,
        /// 0 and 2. A looping request instead gets a huge play countdown, so its fade-out is not
        /// reached.
        /// </summary>
        public MusicRequest(AudioClip clip, bool loop, float fFadeOutTime)
        {
            isLoop = loop;
            pClip = clip;

            pFadeInTimer = new JTimer();
            pPlayTimer = new JTimer();
            pFadeOutTimer = new JTimer();

            pFadeInTimer.SetCountDown(0.00f);
            pPlayTimer.SetCountDown(0.00f);
            pFadeOutTimer.SetCountDown(fFadeOutTime);
            if (isLoop)
            {
                pPlayTimer.SetCountDown(100000000);
            }
        }

        /// <summary>
        /// Builds a full request whose phase lengths come from the clip length via Refresh. The
        /// clip must be non-null because Refresh reads clip.length; the callers check for null
        /// before enqueuing.
        /// </summary>
        public MusicRequest(AudioClip clip, bool loop, float fFadeInTime, float fFadeOutTime)
        {
            isLoop = loop;
            pClip = clip;

            pFadeInTimer = new JTimer();
            pPlayTimer = new JTimer();
            pFadeOutTimer = new JTimer();

            // Zeroed first, then overwritten by Refresh below.
            pFadeInTimer.SetCountDown(0.00f);
            pPlayTimer.SetCountDown(0.00f);
            pFadeOutTimer.SetCountDown(0.00f);

            Refresh(pClip, isLoop, fFadeInTime, fFadeOutTime);
        }

        public bool IsLoop
        {
            get { return isLoop; }
        }

        public AudioClip Clip
        {
            get { return pClip; }
        }

        public JTimer FadeInTimer
        {
            get
            {
                return pFadeInTimer;
            }
        }

        public JTimer PlayTimer
        {
            get
            {
                return pPlayTimer;
            }
        }

        public JTimer FadeOutTimer
        {
            get
            {
                return pFadeOutTimer;
            }
        }

        /// <summary>
        /// Splits one pass of the clip into fade-in, play and fade-out so the three countdowns
        /// together span the clip length.
        /// </summary>
        public void Refresh(AudioClip clip, bool loop, float fFadeInTime, float fFadeOutTime)
        {
            float fTotalSongLength = clip.length;
            // The test is strict. A 120 s clip with 2 s in and 3 s out gives 2, 115 and 3. If the
            // fades do not fit, or exactly fill the clip, each phase gets a third: a 4 s clip with
            // 3 s and 3 s fades gets about 1.33 s each, and a 6 s clip with 3 s and 3 s gets 2 s
            // each.
            if (fTotalSongLength > (fFadeInTime + fFadeOutTime))
            {
                pFadeInTimer.SetCountDown(fFadeInTime);
                pPlayTimer.SetCountDown(fTotalSongLength - fFadeInTime - fFadeOutTime);
                pFadeOutTimer.SetCountDown(fFadeOutTime);
            }
            else
            {
                pFadeInTimer.SetCountDown(fTotalSongLength / 3.0f);
                pPlayTimer.SetCountDown(fTotalSongLength / 3.0f);
                pFadeOutTimer.SetCountDown(fTotalSongLength / 3.0f);
            }
            // Looping requests replace the play countdown with a very large value. The clip keeps
            // looping at held volume until another call clears the queue.
            if (loop)
            {
                pPlayTimer.SetCountDown(100000000);
            }
        }
    }
    /// <summary>
    /// Pending 2D music requests. The front one owns the 2D music source until it is dequeued.
    /// PlayMusic2D and StopMusic2D(true) clear the queue; PlayNextMusic2D appends to it.
    /// </summary>
    Queue<MusicRequest> m_lsMusicRequest;

    #region ------------------- COMPONENT -------------------
    /// <summary>
    /// Loaded in Awake from Resources. Each play call routes its source through the first mixer
    /// group matching the category name, so the mixer must contain matches for Music, SFX and
    /// Voice.
    /// </summary>
    AudioMixer m_pAudioMixer;
    /// <summary>
    /// The only 2D music source. A null clip on it is the signal for Music2DUpdate to start the
    /// front request.
    /// </summary>
    AudioSource m_pMusic2DAudioSource;
    /// <summary>
    /// Current 3D music source, taken from the pooler. Each new play replaces it, and the old one
    /// is only stopped, not handed back.
    /// </summary>
    AudioSource m_pMusic3DAudioSource;
    /// <summary>
    /// 2D SFX sources added to this object; idle ones are reused and new ones are added when all
    /// are busy.
    /// </summary>
    List<AudioSource> m_lsSFX2DAudioSource;
    /// <summary>
    /// Pooled objects handed out by PlaySFX3D, kept so ClearAllSFXClip can give them back to the
    /// pooler.
    /// </summary>
    List<GameObject> m_lsSFX3DAudioSource;
    List<AudioSource> m_lsVoice2DAudioSource;
    /// <summary>
    /// Pooled objects handed out by PlayVoice3D, kept so ClearAllVoiceClip can give them back.
    /// </summary>
    List<GameObject> m_lsVoice3DAudioSource;
    /// <summary>
    /// Clip caches keyed by the loaded clip's name. The Load*Clip methods fill them; the
    /// ClearAll*Clip methods unload the assets and empty them.
    /// </summary>
    Dictionary<string, AudioClip> m_dicMusicAudioClip;
    Dictionary<string, AudioClip> m_dicSFXAudioClip;
    Dictionary<string, AudioClip> m_dicVoiceAudioClip;
    /// <summary>
    /// Named string events for AddAudioEvent, RemoveAudioEvent and InvokeAudioEvent; created in
    /// Awake.
    /// </summary>
    Dictionary<string, StringUnityAction> m_pDictionaryEvent;
    #endregion
    #region ------------------- VARIABLE -------------------
    /// <summary>
    /// Search strings passed to AudioMixer.FindMatchingGroups; the first group returned becomes a
    /// source's output.
    /// </summary>
    string MIXER_GROUP_MUSIC = "Music";
    string MIXER_GROUP_SFX = "SFX";
    string MIXER_GROUP_VOICE = "Voice";

    float m_fTimeFadingMusic2D = 0;
    float m_fTimeFadingMusic2DTMP = 0;
    float m_fFadeTime = 1.0f;

    bool m_isMusic2DLoop = false;
    /// <summary>
    /// Number of 2D SFX and 2D voice sources Awake creates up front; more are added on demand.
    /// </summary>
    ushort m_nAmountAudioSource = 10;
    string m_strNextMusic2D = string.Empty;

    float m_fTimeFadingMusic3D = 0;
    float m_fTimeFadingMusic3DTMP = 0;
    Vector3 posMusic3DAudioSource = Vector3.zero;
    string m_strNextMusic3D = string.Empty;
    #endregion
    #region ------------------- SINGLETON -------------------
    /// <summary>
    /// Singleton state used by Instance; the lock makes lazy creation happen once even with
    /// concurrent callers.
    /// </summary>
    static GameObject s_SingletonGameObject = null;
    static System.Object s_SingletonLock = new System.Object();
    static CAudioManager s_Instance = null;
    /// <summary>
    /// Replaces the 2D music queue with a crossfade to clip A. The clip now on the source gets a 1
    /// s fade-out request, then A plays with the given fades and loop flag. Clip B only acts as a
    /// guard: if the current clip is A or B, the method returns with the queue already cleared.
    /// Both clips are loaded into the music cache before that check.
    /// </summary>
    public void PlayMusic2D(string pathA, string musicFileA, float fFadeInTime, float fFadeOutTime, bool isLoop, string pathB, string musicFileB)
    {
        if (m_lsMusicRequest == null)
        {
            m_lsMusicRequest = new Queue<MusicRequest>();
        }
        else
        {
            m_lsMusicRequest.Clear();
        }

        // Compared by object identity, which matches because LoadMusicClip hands back the cached
        // instance for a name already loaded.
        AudioClip clipOld = m_pMusic2DAudioSource.clip;
        AudioClip clipA = LoadMusicClip(pathA, musicFileA);
        AudioClip clipB = LoadMusicClip(pathB, musicFileB);

        if (clipOld != null)
        {
            // Returning here leaves the queue empty, so the current music keeps playing and
            // Music2DUpdate no longer fades or stops it.
            if (clipOld == clipA) { return; }
            if (clipOld == clipB) { return; }
            // Queued first so the old clip fades out over 1 s and is stopped and dequeued before A
            // starts.
            m_lsMusicRequest.Enqueue(new MusicRequest(clipOld, false, 1.0f));
        }

        if (clipA != null)
        {
            // A starts once the fade-out request ahead of it is dequeued; with no old clip, it
            // starts on the next Music2DUpdate.
            m_lsMusicRequest.Enqueue(new MusicRequest(clipA, isLoop, fFadeInTime, fFadeOutTime));
        }
    }

    /// <summary>
    /// Appends one request without clearing the queue, so it plays after whatever PlayMusic2D
    /// queued. The first path and file (B) is the clip queued; the trailing pair (A) is only
    /// compared, with B, against the clip on the source, and a match on either returns without
    /// queuing.
    /// </summary>
    public void PlayNextMusic2D(string pathB, string musicFileB, float fFadeInTime, float fFadeOutTime, bool isLoop, string pathA, string musicFileA)
    {
        if (m_lsMusicRequest == null)
        {
            m_lsMusicRequest = new Queue<MusicRequest>();
        }

        AudioClip clipOld = m_pMusic2DAudioSource.clip;
        AudioClip clipA = LoadMusicClip(pathA, musicFileA);
        AudioClip clipB = LoadMusicClip(pathB, musicFileB);

        if (clipOld != null)
        {
            if (clipOld == clipA) { return; }
            if (clipOld == clipB) { return; }
        }

        // A clip that is not found simply queues nothing.
        if (clipB == null) { return; }
        m_lsMusicRequest.Enqueue(new MusicRequest(clipB, isLoop, fFadeInTime, fFadeOutTime));
    }

    /// <summary>
    /// Puts a clip on the 2D music source with the stored music volume and mute, and restarts it.
    /// Stop before Play makes a clip that is already playing start from the beginning.
    /// </summary>
    void PlayMusic2D(AudioClip clip, bool loop = false)
    {
        if (m_pMusic2DAudioSource == null) { return; }
        if (clip == null) { return; }

        // Reads the first element of the match array unchecked, so it throws if the mixer has no
        // group matching the name.
        m_pMusic2DAudioSource.outputAudioMixerGroup = m_pAudioMixer.FindMatchingGroups(this.MIXER_GROUP_MUSIC)[0];
        m_pMusic2DAudioSource.clip = clip;
        m_pMusic2DAudioSource.volume = CUserCache.GetVolumeMusic();
        m_pMusic2DAudioSource.mute = (CUserCache.GetMuteMusic() == 1 ? true : false);
        m_pMusic2DAudioSource.loop = loop;

        m_pMusic2DAudioSource.Stop();
        m_pMusic2DAudioSource.Play();
    }

    /// <summary>
    /// Looks the clip up by name in the music cache, so it must already have been loaded under that
    /// name. It then starts the clip after the delay via PlayDelayed; a missing or null entry makes
    /// the call do nothing.
    /// </summary>
    void PlayMusic2DDelayed(string name, float time, bool loop = false)
    {
        if (m_dicMusicAudioClip == null) { return; }
        if (!m_dicMusicAudioClip.ContainsKey(name)) { return; }
        if (m_dicMusicAudioClip[name] == null) { return; }

        m_pMusic2DAudioSource.outputAudioMixerGroup = m_pAudioMixer.FindMatchingGroups(this.MIXER_GROUP_MUSIC)[0];
        m_pMusic2DAudioSource.clip = m_dicMusicAudioClip[name];
        m_pMusic2DAudioSource.volume = CUserCache.GetVolumeMusic();
        m_pMusic2DAudioSource.mute = (CUserCache.GetMuteSound() == 1 ? true : false);
        m_pMusic2DAudioSource.loop = loop;

        m_pMusic2DAudioSource.Stop();
        m_pMusic2DAudioSource.PlayDelayed(time);
    }

    /// <summary>
    /// With isFade, the queue is replaced by a single non-looping fade-out of the current clip,
    /// which Music2DUpdate runs and then stops. Without it, the source stops at once and the queue
    /// is left as is.
    /// </summary>
    public void StopMusic2D(bool isFade, float fFadeTime = 1.0f)
    {
        if (isFade)
        {
            // Clamped so the fade lasts at least 0.1: a request of 0 becomes 0.1, while 1.5 stays
            // 1.5.
            fFadeTime = Mathf.Max(0.1f, fFadeTime);
            m_strNextMusic2D = string.Empty;
            m_fTimeFadingMusic2D = fFadeTime;
            m_fTimeFadingMusic2DTMP = fFadeTime * 2;
            m_isMusic2DLoop = false;
            if (m_lsMusicRequest == null) { m_lsMusicRequest = new Queue<MusicRequest>(); }
            m_lsMusicRequest.Clear();
            // With no clip on the source nothing is queued, so the call only empties the queue.
            if (m_pMusic2DAudioSource != null && m_pMusic2DAudioSource.clip != null)
            {
                m_lsMusicRequest.Enqueue(new MusicRequest(m_pMusic2DAudioSource.clip, false, fFadeTime));
            }
        }
        else
        {
            StopMusic2D();
        }
    }

    /// <summary>
    /// Stops the source and clears its clip. The null clip is what lets Music2DUpdate start the
    /// next request on its following call.
    /// </summary>
    void StopMusic2D()
    {
        if (this.m_pMusic2DAudioSource != null)
        {
            this.m_pMusic2DAudioSource.Stop();
            this.m_pMusic2DAudioSource.clip = null;
        }
    }

    /// <summary>
    /// Pause keeps the playback position and UnPause continues from it. The queue timers keep
    /// running meanwhile, because Music2DUpdate does not check whether the source is playing.
    /// </summary>
    public void PauseMusic2D()
    {
        if (this.m_pMusic2DAudioSource != null)
        {
            this.m_pMusic2DAudioSource.Pause();
        }
    }

    public void ResumeMusic2D()
    {
        if (this.m_pMusic2DAudioSource != null)
        {
            this.m_pMusic2DAudioSource.UnPause();
        }
    }

    public void MuteMusic2D(bool value)
    {
        if (this.m_pMusic2DAudioSource != null)
        {
            this.m_pMusic2DAudioSource.mute = value;
        }
    }

    /// <summary>
    /// Sets the raw source volume. Music2DUpdate overwrites it on every fade-in and fade-out frame
    /// but leaves it alone during the play phase.
    /// </summary>
    public void SetVolumeMusic2D(float value)
    {
        if (this.m_pMusic2DAudioSource != null)
        {
            this.m_pMusic2DAudioSource.volume = value;
        }
    }

    /// <summary>
    /// Advances the front request by one frame. Exactly one branch runs per call, so a timer that
    /// finishes hands over to the next phase on the following call. When all three timers are done,
    /// the source is stopped and cleared and the request dequeued; the next call then sees a null
    /// clip and starts the new front request.
    /// </summary>
    void Music2DUpdate(float dt)
    {
        if (m_lsMusicRequest == null) { return; }
        if (m_lsMusicRequest.Count <= 0) { return; }

        float fVolume = 1.0f;
        MusicRequest pMusicRequest = m_lsMusicRequest.Peek();
        // A null clip means the front request has not started. A fade-out request for the clip
        // already on the source therefore fades it without restarting it.
        if (m_pMusic2DAudioSource.clip == null)
        {
            PlayMusic2D(pMusicRequest.Clip, pMusicRequest.IsLoop);
            m_pMusic2DAudioSource.Play();
        }

        if (!pMusicRequest.FadeInTimer.IsDone())
        {
            pMusicRequest.FadeInTimer.Update(dt);
            // Stored music volume 0.8 with a GetPercent of 0.5 gives a source volume of 0.4.
            fVolume = pMusicRequest.FadeInTimer.GetPercent();

            SetVolumeMusic2D(CUserCache.GetVolumeMusic() * fVolume);
        }
        else if (!pMusicRequest.PlayTimer.IsDone())
        {
            // During play the volume stays at whatever the last fade-in step set.
            pMusicRequest.PlayTimer.Update(dt);
        }
        else if (!pMusicRequest.FadeOutTimer.IsDone())
        {
            pMusicRequest.FadeOutTimer.Update(dt);
            // The factor runs the other way here: a GetPercent of 0.25 with stored volume 0.8
            // gives 0.75 × 0.8 = 0.6.
            fVolume = 1.0f - pMusicRequest.FadeOutTimer.GetPercent();

            SetVolumeMusic2D(CUserCache.GetVolumeMusic() * fVolume);
        }
        else
        {
            // Clearing the clip here is the handover signal for the next request.
            StopMusic2D();
            m_lsMusicRequest.Dequeue();
        }
    }
    #endregion
    #region ------------------- 3D BACKGROUND MUSIC -------------------
    /// <summary>
    /// Plays a cached music clip on a pooled 3D source that follows trans.
    /// </summary>
    public void PlayMusic3D(string name, Transform trans, bool loop = false)
    {
        PlayMusic3D(name, trans, Vector3.zero, loop);
    }

    /// <summary>
    /// Plays a cached music clip on a pooled 3D source placed at a fixed position.
    /// </summary>
    public void PlayMusic3D(string name, Vector3 pos, bool loop = false)
    {
        PlayMusic3D(name, null, pos, loop);
    }

    /// <summary>
    /// If the current 3D source already holds a clip of this name, only its volume, mute and loop
    /// are refreshed and playback is not restarted. Otherwise the clip must be in the music cache
    /// under this name. The old source is stopped, and a new pooled source is set up and played.
    /// </summary>
    void PlayMusic3D(string name, Transform trans, Vector3 pos, bool loop = false)
    {
        if (m_pMusic3DAudioSource != null && m_pMusic3DAudioSource.clip != null && (m_pMusic3DAudioSource.clip).name.Equals(name))
        {
            m_pMusic3DAudioSource.volume = CUserCache.GetVolumeMusic();
            m_pMusic3DAudioSource.mute = (CUserCache.GetMuteMusic() == 1 ? true : false);
            m_pMusic3DAudioSource.loop = loop;
            return;
        }

        if (m_dicMusicAudioClip == null) { return; }
        if (!m_dicMusicAudioClip.ContainsKey(name)) { return; }
        if (m_dicMusicAudioClip[name] == null) { return; }

        if (m_pMusic3DAudioSource != null)
        {
            m_pMusic3DAudioSource.Stop();
        }

        // A null trans selects the position overload of UseAudio3D, so pos is ignored whenever a
        // transform is given.
        if (trans == null)
        {
            m_pMusic3DAudioSource = CPoolerManager.Instance.UseAudio3D(pos, "AudioSourcePooler").GetComponent<AudioSource>();
        }
        else
        {
            m_pMusic3DAudioSource = CPoolerManager.Instance.UseAudio3D(trans, "AudioSourcePooler").GetComponent<AudioSource>();
        }

        m_pMusic3DAudioSource.outputAudioMixerGroup = m_pAudioMixer.FindMatchingGroups(this.MIXER_GROUP_MUSIC)[0];

        m_pMusic3DAudioSource.volume = CUserCache.GetVolumeMusic();
        m_pMusic3DAudioSource.mute = (CUserCache.GetMuteMusic() == 1 ? true : false);
        m_pMusic3DAudioSource.clip = m_dicMusicAudioClip[name];
        m_pMusic3DAudioSource.loop = loop;

        // Attenuation range: full volume within 1 unit of the source, no further change beyond 750
        // units, following the source's rolloff curve.
        m_pMusic3DAudioSource.minDistance = 1;
        m_pMusic3DAudioSource.maxDistance = 750;
        m_pMusic3DAudioSource.Play();
    }

    public void PlayMusic3DDelayed(string name, Transform trans, float time, bool loop = false)
    {
        PlayMusic3DDelayed(name, trans, Vector3.zero, time, loop);
    }

    public void PlayMusic3DDelayed(string name, Vector3 pos, float time, bool loop = false)
    {
        PlayMusic3DDelayed(name, null, pos, time, loop);
    }

    /// <summary>
    /// Same setup as PlayMusic3D but without the same-name check, so it always takes a new pooled
    /// source and starts it after the delay.
    /// </summary>
    void PlayMusic3DDelayed(string name, Transform trans, Vector3 pos, float time, bool loop = false)
    {
        if (m_dicMusicAudioClip == null) { return; }
        if (!m_dicMusicAudioClip.ContainsKey(name)) { return; }
        if (m_dicMusicAudioClip[name] == null) { return; }

        if (m_pMusic3DAudioSource != null)
        {
            m_pMusic3DAudioSource.Stop();
        }

        if (trans == null)
        {
            m_pMusic3DAudioSource = CPoolerManager.Instance.UseAudio3D(pos, "AudioSourcePooler").GetComponent<AudioSource>();
        }
        else
        {
            m_pMusic3DAudioSource = CPoolerManager.Instance.UseAudio3D(trans, "AudioSourcePooler").GetComponent<AudioSource>();
        }

        m_pMusic3DAudioSource.outputAudioMixerGroup = m_pAudioMixer.FindMatchingGroups(this.MIXER_GROUP_MUSIC)[0];

        m_pMusic3DAudioSource.volume = CUserCache.GetVolumeMusic();
        m_pMusic3DAudioSource.mute = (CUserCache.GetMuteMusic() == 1 ? true : false);
        m_pMusic3DAudioSource.clip = m_dicMusicAudioClip[name];
        m_pMusic3DAudioSource.loop = loop;

        m_pMusic3DAudioSource.minDistance = 1;
        m_pMusic3DAudioSource.maxDistance = 750;
        m_pMusic3DAudioSource.PlayDelayed(time);
    }

    /// <summary>
    /// Clearing the clip means a later PlayMusic3D with the same name takes a new source instead of
    /// only refreshing settings.
    /// </summary>
    public void StopMusic3D()
    {
        if (this.m_pMusic3DAudioSource != null)
        {
            this.m_pMusic3DAudioSource.Stop();
            this.m_pMusic3DAudioSource.clip = null;
        }
    }

    public void PauseMusic3D()
    {
        if (this.m_pMusic3DAudioSource != null)
        {
            this.m_pMusic3DAudioSource.Pause();
        }
    }

    public void ResumeMusic3D()
    {
        if (this.m_pMusic3DAudioSource != null)
        {
            this.m_pMusic3DAudioSource.UnPause();
        }
    }

    public void MuteMusic3D(bool value)
    {
        if (this.m_pMusic3DAudioSource != null)
        {
            this.m_pMusic3DAudioSource.mute = value;
        }
    }

    public void SetVolumeMusic3D(float value)
    {
        if (this.m_pMusic3DAudioSource != null)
        {
            this.m_pMusic3DAudioSource.volume = value;
        }
    }
    #endregion
    #region ------------------- FADE -------------------
    public void FadeMusic3D(string name, float time, Vector3 pos)
    {

    }

    public void FadeMusic3D(float time, byte fade)
    {

    }

    void Music3DUpdate(float dt)
    {

    }
    #endregion
    #region ------------------- SFX 2D -------------------
    /// <summary>
    /// Returns null at once when sound is muted in CUserCache, before anything loads. The clip is
    /// cached under its asset name but looked up under soundFile, so it plays only when soundFile
    /// is that name, e.g. "hit" rather than "weapons/hit".
    /// </summary>
    public AudioSource PlaySFX2D(string path, string soundFile, bool isLoop = false)
    {
        if (CUserCache.GetMuteSound() == 1) { return null; }

        LoadSFXClip(path, soundFile);
        return PlaySFX2D(soundFile, isLoop);
    }

    /// <summary>
    /// Takes an idle or new 2D source and plays the clip at the stored sound volume. The returned
    /// source stays in the list and is reused once it is idle again.
    /// </summary>
    AudioSource PlaySFX2D(string name, bool loop = false)
    {
        if (m_dicSFXAudioClip == null) { return null; }
        if (!m_dicSFXAudioClip.ContainsKey(name)) { return null; }
        if (m_dicSFXAudioClip[name] == null) { return null; }

        AudioSource source = GetFreeSFXAudioSource();
        source.outputAudioMixerGroup = m_pAudioMixer.FindMatchingGroups(this.MIXER_GROUP_SFX)[0];
        source.volume = CUserCache.GetVolumeSound();
        source.clip = m_dicSFXAudioClip[name];
        source.loop = loop;
        source.Play();
        return source;
    }

    /// <summary>
    /// Acts on every source in the 2D SFX list, idle ones included.
    /// </summary>
    public void StopAllSFX2D()
    {
        if (m_lsSFX2DAudioSource == null) { return; }

        for (int i = 0; i < m_lsSFX2DAudioSource.Count; ++i)
        {
            m_lsSFX2DAudioSource[i].Stop();
        }
    }

    public void PauseAllSFX2D()
    {
        if (m_lsSFX2DAudioSource == null) { return; }

        for (int i = 0; i < m_lsSFX2DAudioSource.Count; ++i)
        {
            m_lsSFX2DAudioSource[i].Pause();
        }
    }

    public void ResumeAllSFX2D()
    {
        if (m_lsSFX2DAudioSource == null) { return; }

        for (int i = 0; i < m_lsSFX2DAudioSource.Count; ++i)
        {
            m_lsSFX2DAudioSource[i].UnPause();
        }
    }

    /// <summary>
    /// Mute persists on each source, idle ones included, because PlaySFX2D resets volume on reuse
    /// but never mute.
    /// </summary>
    public void MuteAllSFX2D(bool value)
    {
        if (m_lsSFX2DAudioSource == null) { return; }

        for (int i = 0; i < m_lsSFX2DAudioSource.Count; ++i)
        {
            m_lsSFX2DAudioSource[i].mute = value;
        }
    }

    /// <summary>
    /// Holds only until a source is reused, since PlaySFX2D resets its volume to the stored sound
    /// volume.
    /// </summary>
    public void SetVolumeAllSFX2D(float value)
    {
        if (m_lsSFX2DAudioSource == null) { return; }

        for (int i = 0; i < m_lsSFX2DAudioSource.Count; ++i)
        {
            m_lsSFX2DAudioSource[i].volume = value;
        }
    }
    #endregion
    #region ------------------- SFX 3D -------------------
    /// <summary>
    /// Same mute check and name rule as PlaySFX2D; the source follows transf.
    /// </summary>
    public AudioSource PlaySFX3D(string path, string soundFile, Transform transf, bool isLoop = false)
    {
        if (CUserCache.GetMuteSound() == 1) { return null; }

        LoadSFXClip(path, soundFile);
        return PlaySFX3D(soundFile, Vector3.zero, transf, isLoop);
    }

    /// <summary>
    /// Same mute check and name rule as PlaySFX2D; the source stays at pos.
    /// </summary>
    public AudioSource PlaySFX3D(string path, string soundFile, Vector3 pos, bool isLoop = false)
    {
        if (CUserCache.GetMuteSound() == 1) { return null; }

        LoadSFXClip(path, soundFile);
        return PlaySFX3D(soundFile, pos, null, isLoop);
    }

    /// <summary>
    /// Takes an object from the shared "AudioSourcePooler", which 3D music and voice also use. It
    /// plays the clip with 3D rolloff and records the object so ClearAllSFXClip can return it.
    /// </summary>
    AudioSource PlaySFX3D(string name, Vector3 pos, Transform transf, bool isLoop = false)
    {
        if (m_dicSFXAudioClip == null) { return null; }
        if (!m_dicSFXAudioClip.ContainsKey(name)) { return null; }
        if (m_dicSFXAudioClip[name] == null) { return null; }

        GameObject pAudioObject = null;
        if (transf == null)
        {
            pAudioObject = CPoolerManager.Instance.UseAudio3D(pos, "AudioSourcePooler");
        }
        else
        {
            pAudioObject = CPoolerManager.Instance.UseAudio3D(transf, "AudioSourcePooler");
        }

        AudioSource source = pAudioObject.GetComponent<AudioSource>();
        source.outputAudioMixerGroup = m_pAudioMixer.FindMatchingGroups(this.MIXER_GROUP_SFX)[0];
        source.volume = CUserCache.GetVolumeSound();
        source.clip = m_dicSFXAudioClip[name];
        source.loop = isLoop;
        source.minDistance = 1;
        source.maxDistance = 750;
        source.Play();

        if (m_lsSFX3DAudioSource == null)
        {
            m_lsSFX3DAudioSource = new List<GameObject>();
        }
        m_lsSFX3DAudioSource.Add(pAudioObject);

        return source;
    }

    /// <summary>
    /// With no list, it recurses once over the pooler's free list and once over its occupied list,
    /// covering every object in the shared pool, so 3D voice and 3D music sources are stopped too.
    /// Null entries and objects without an AudioSource are skipped, and a pooler without an
    /// "AudioSourcePooler" entry makes the call do nothing.
    /// </summary>
    public void StopAllSFX3D(List<GameObject> lsAudioSource = null)
    {
        if (lsAudioSource == null)
        {
            if (!CPoolerManager.Instance.Pooler.ContainsKey("AudioSourcePooler")) { return; }

            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerFree;
            StopAllSFX3D(lsAudioSource);
            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerOccupied;
            StopAllSFX3D(lsAudioSource);
            return;
        }

        for (int i = 0; i < lsAudioSource.Count; ++i)
        {
            if (lsAudioSource[i] == null) { continue; }
            if (lsAudioSource[i].GetComponent<AudioSource>() == null) { continue; }

            lsAudioSource[i].GetComponent<AudioSource>().Stop();
        }
    }

    /// <summary>
    /// Same walk over the whole shared pool as StopAllSFX3D, pausing instead.
    /// </summary>
    public void PauseAllSFX3D(List<GameObject> lsAudioSource = null)
    {
        if (lsAudioSource == null)
        {
            if (!CPoolerManager.Instance.Pooler.ContainsKey("AudioSourcePooler")) { return; }

            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerFree;
            PauseAllSFX3D(lsAudioSource);
            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerOccupied;
            PauseAllSFX3D(lsAudioSource);
            return;
        }

        for (int i = 0; i < lsAudioSource.Count; ++i)
        {
            if (lsAudioSource[i] == null) { continue; }
            if (lsAudioSource[i].GetComponent<AudioSource>() == null) { continue; }

            lsAudioSource[i].GetComponent<AudioSource>().Pause();
        }
    }

    /// <summary>
    /// Same walk over the whole shared pool as StopAllSFX3D, unpausing instead.
    /// </summary>
    public void ResumeAllSFX3D(List<GameObject> lsAudioSource = null)
    {
        if (lsAudioSource == null)
        {
            if (!CPoolerManager.Instance.Pooler.ContainsKey("AudioSourcePooler")) { return; }

            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerFree;
            ResumeAllSFX3D(lsAudioSource);
            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerOccupied;
            ResumeAllSFX3D(lsAudioSource);
            return;
        }

        for (int i = 0; i < lsAudioSource.Count; ++i)
        {
            if (lsAudioSource[i] == null) { continue; }
            if (lsAudioSource[i].GetComponent<AudioSource>() == null) { continue; }

            lsAudioSource[i].GetComponent<AudioSource>().UnPause();
        }
    }

    /// <summary>
    /// Same walk over the whole shared pool as StopAllSFX3D, setting mute on every pooled source.
    /// </summary>
    public void MuteAllSFX3D(bool value, List<GameObject> lsAudioSource = null)
    {
        if (lsAudioSource == null)
        {
            if (!CPoolerManager.Instance.Pooler.ContainsKey("AudioSourcePooler")) { return; }

            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerFree;
            MuteAllSFX3D(value, lsAudioSource);
            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerOccupied;
            MuteAllSFX3D(value, lsAudioSource);
            return;
        }

        for (int i = 0; i < lsAudioSource.Count; ++i)
        {
            if (lsAudioSource[i] == null) { continue; }
            if (lsAudioSource[i].GetComponent<AudioSource>() == null) { continue; }

            lsAudioSource[i].GetComponent<AudioSource>().mute = value;
        }
    }

    /// <summary>
    /// Same walk over the whole shared pool as StopAllSFX3D. PlaySFX3D and PlayVoice3D reset volume
    /// when they reuse an object.
    /// </summary>
    public void SetVolumeAllSFX3D(float value, List<GameObject> lsAudioSource = null)
    {
        if (lsAudioSource == null)
        {
            if (!CPoolerManager.Instance.Pooler.ContainsKey("AudioSourcePooler")) { return; }

            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerFree;
            SetVolumeAllSFX3D(value, lsAudioSource);
            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerOccupied;
            SetVolumeAllSFX3D(value, lsAudioSource);
            return;
        }

        for (int i = 0; i < lsAudioSource.Count; ++i)
        {
            if (lsAudioSource[i] == null) { continue; }
            if (lsAudioSource[i].GetComponent<AudioSource>() == null) { continue; }

            lsAudioSource[i].GetComponent<AudioSource>().volume = value;
        }
    }
    #endregion
    #region ------------------- VOICE 2D -------------------
    /// <summary>
    /// Loads before the mute check, which happens in the inner method, so the clip is cached even
    /// while sound is muted.
    /// </summary>
    public AudioSource PlayVoice2D(string path, string soundFile, bool isLoop = false)
    {
        LoadVoiceClip(path, soundFile);
        return PlayVoice2D(soundFile, isLoop);
    }

    /// <summary>
    /// Uses the voice source list and the Voice mixer group; soundFile must equal the cached clip's
    /// name, as in PlaySFX2D.
    /// </summary>
    AudioSource PlayVoice2D(string name, bool loop = false)
    {
        if (CUserCache.GetMuteSound() == 1) { return null; }
        if (m_dicVoiceAudioClip == null) { return null; }
        if (!m_dicVoiceAudioClip.ContainsKey(name)) { return null; }
        if (m_dicVoiceAudioClip[name] == null) { return null; }

        AudioSource source = GetFreeVoiceAudioSource();
        source.outputAudioMixerGroup = m_pAudioMixer.FindMatchingGroups(this.MIXER_GROUP_VOICE)[0];
        source.volume = CUserCache.GetVolumeSound();
        source.clip = m_dicVoiceAudioClip[name];
        source.loop = loop;
        source.Play();
        return source;
    }

    /// <summary>
    /// Acts on every 2D voice source, idle ones included.
    /// </summary>
    public void StopAllVoice2D()
    {
        if (m_lsVoice2DAudioSource == null) { return; }

        for (int i = 0; i < m_lsVoice2DAudioSource.Count; ++i)
        {
            m_lsVoice2DAudioSource[i].Stop();
        }
    }

    public void PauseAllVoice2D()
    {
        if (m_lsVoice2DAudioSource == null) { return; }

        for (int i = 0; i < m_lsVoice2DAudioSource.Count; ++i)
        {
            m_lsVoice2DAudioSource[i].Pause();
        }
    }

    public void ResumeAllVoice2D()
    {
        if (m_lsVoice2DAudioSource == null) { return; }

        for (int i = 0; i < m_lsVoice2DAudioSource.Count; ++i)
        {
            m_lsVoice2DAudioSource[i].UnPause();
        }
    }

    /// <summary>
    /// Mute persists on idle voice sources, since PlayVoice2D sets volume on reuse but never mute.
    /// </summary>
    public void MuteAllVoice2D(bool value)
    {
        if (m_lsVoice2DAudioSource == null) { return; }

        for (int i = 0; i < m_lsVoice2DAudioSource.Count; ++i)
        {
            m_lsVoice2DAudioSource[i].mute = value;
        }
    }

    public void SetVolumeAllVoice2D(float value)
    {
        if (m_lsVoice2DAudioSource == null) { return; }

        for (int i = 0; i < m_lsVoice2DAudioSource.Count; ++i)
        {
            m_lsVoice2DAudioSource[i].volume = value;
        }
    }
    #endregion
    #region ------------------- VOICE 3D -------------------
    /// <summary>
    /// Voice counterpart of PlaySFX3D following transf; the mute check happens after loading.
    /// </summary>
    public AudioSource PlayVoice3D(string path, string soundFile, Transform transf, bool isLoop = false)
    {
        LoadVoiceClip(path, soundFile);
        return PlayVoice3D(soundFile, Vector3.zero, transf, isLoop);
    }

    public AudioSource PlayVoice3D(string path, string soundFile, Vector3 pos, bool isLoop = false)
    {
        LoadVoiceClip(path, soundFile);
        return PlayVoice3D(soundFile, pos, null, isLoop);
    }

    /// <summary>
    /// Draws from the same shared pool as 3D SFX and records the object so ClearAllVoiceClip can
    /// return it.
    /// </summary>
    AudioSource PlayVoice3D(string name, Vector3 pos, Transform transf, bool isLoop = false)
    {
        if (CUserCache.GetMuteSound() == 1) { return null; }
        if (m_dicVoiceAudioClip == null) { return null; }
        if (!m_dicVoiceAudioClip.ContainsKey(name)) { return null; }
        if (m_dicVoiceAudioClip[name] == null) { return null; }

        GameObject pAudioObject = null;
        if (transf == null)
        {
            pAudioObject = CPoolerManager.Instance.UseAudio3D(pos, "AudioSourcePooler");
        }
        else
        {
            pAudioObject = CPoolerManager.Instance.UseAudio3D(transf, "AudioSourcePooler");
        }

        AudioSource source = pAudioObject.GetComponent<AudioSource>();
        source.outputAudioMixerGroup = m_pAudioMixer.FindMatchingGroups(this.MIXER_GROUP_VOICE)[0];
        source.volume = CUserCache.GetVolumeSound();
        source.clip = m_dicVoiceAudioClip[name];
        source.loop = isLoop;
        source.minDistance = 1;
        source.maxDistance = 750;
        source.Play();

        if (m_lsVoice3DAudioSource == null)
        {
            m_lsVoice3DAudioSource = new List<GameObject>();
        }
        m_lsVoice3DAudioSource.Add(pAudioObject);

        return source;
    }

    /// <summary>
    /// Same walk over the whole shared pool as StopAllSFX3D, so it also reaches 3D SFX and music
    /// objects; the voice tracking list is not used here.
    /// </summary>
    public void StopAllVoice3D(List<GameObject> lsAudioSource = null)
    {
        if (lsAudioSource == null)
        {
            if (!CPoolerManager.Instance.Pooler.ContainsKey("AudioSourcePooler")) { return; }

            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerFree;
            StopAllVoice3D(lsAudioSource);
            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerOccupied;
            StopAllVoice3D(lsAudioSource);
            return;
        }

        for (int i = 0; i < lsAudioSource.Count; ++i)
        {
            if (lsAudioSource[i] == null) { continue; }
            if (lsAudioSource[i].GetComponent<AudioSource>() == null) { continue; }

            lsAudioSource[i].GetComponent<AudioSource>().Stop();
        }
    }

    public void PauseAllVoice3D(List<GameObject> lsAudioSource = null)
    {
        if (lsAudioSource == null)
        {
            if (!CPoolerManager.Instance.Pooler.ContainsKey("AudioSourcePooler")) { return; }

            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerFree;
            PauseAllVoice3D(lsAudioSource);
            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerOccupied;
            PauseAllVoice3D(lsAudioSource);
            return;
        }

        for (int i = 0; i < lsAudioSource.Count; ++i)
        {
            if (lsAudioSource[i] == null) { continue; }
            if (lsAudioSource[i].GetComponent<AudioSource>() == null) { continue; }

            lsAudioSource[i].GetComponent<AudioSource>().Pause();
        }
    }

    public void ResumeAllVoice3D(List<GameObject> lsAudioSource = null)
    {
        if (lsAudioSource == null)
        {
            if (!CPoolerManager.Instance.Pooler.ContainsKey("AudioSourcePooler")) { return; }

            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerFree;
            ResumeAllVoice3D(lsAudioSource);
            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerOccupied;
            ResumeAllVoice3D(lsAudioSource);
            return;
        }

        for (int i = 0; i < lsAudioSource.Count; ++i)
        {
            if (lsAudioSource[i] == null) { continue; }
            if (lsAudioSource[i].GetComponent<AudioSource>() == null) { continue; }

            lsAudioSource[i].GetComponent<AudioSource>().UnPause();
        }
    }

    public void MuteAllVoice3D(bool value, List<GameObject> lsAudioSource = null)
    {
        if (lsAudioSource == null)
        {
            if (!CPoolerManager.Instance.Pooler.ContainsKey("AudioSourcePooler")) { return; }

            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerFree;
            MuteAllVoice3D(value, lsAudioSource);
            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerOccupied;
            MuteAllVoice3D(value, lsAudioSource);
            return;
        }

        for (int i = 0; i < lsAudioSource.Count; ++i)
        {
            if (lsAudioSource[i] == null) { continue; }
            if (lsAudioSource[i].GetComponent<AudioSource>() == null) { continue; }

            lsAudioSource[i].GetComponent<AudioSource>().mute = value;
        }
    }

    public void SetVolumeAllVoice3D(float value, List<GameObject> lsAudioSource = null)
    {
        if (lsAudioSource == null)
        {
            if (!CPoolerManager.Instance.Pooler.ContainsKey("AudioSourcePooler")) { return; }

            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerFree;
            SetVolumeAllVoice3D(value, lsAudioSource);
            lsAudioSource = CPoolerManager.Instance.Pooler["AudioSourcePooler"].PoolerOccupied;
            SetVolumeAllVoice3D(value, lsAudioSource);
            return;
        }

        for (int i = 0; i < lsAudioSource.Count; ++i)
        {
            if (lsAudioSource[i] == null) { continue; }
            if (lsAudioSource[i].GetComponent<AudioSource>() == null) { continue; }

            lsAudioSource[i].GetComponent<AudioSource>().volume = value;
        }
    }
    #endregion
    #region ------------------- SOUND -------------------
    /// <summary>
    /// Unloads every cached music clip and empties the cache; sources are not touched, and later
    /// LoadMusicClip calls load from Resources again.
    /// </summary>
    public void ClearAllMusicClip()
    {
        if (m_dicMusicAudioClip != null)
        {
            foreach (var pair in m_dicMusicAudioClip)
            {
                Resources.UnloadAsset(pair.Value);
            }

            m_dicMusicAudioClip.Clear();
        }
    }

    /// <summary>
    /// Returns the cached clip for musicFile if there is one; otherwise it loads path/musicFile
    /// from Resources and caches it, returning null when nothing is found. The path ends in exactly
    /// one slash: "Audio/BGM//" and "Audio/BGM" both become "Audio/BGM/".
    /// </summary>
    public AudioClip LoadMusicClip(string path, string musicFile)
    {
        path = path.TrimEnd('/');
        path = path + "/";

        AudioClip clip = FindMusicObjectByName(musicFile);
        if (clip != null)
        {
            return clip;
        }

        clip = Resources.Load<AudioClip>(path + musicFile);
        if (clip == null)
        {
            return clip;
        }

        // Keyed by clip.name, the asset name without folder or extension. The cache check above
        // uses musicFile, so the two agree only when musicFile has no subfolder.
        m_dicMusicAudioClip[clip.name] = clip;
        return clip;
    }

    /// <summary>
    /// Reads the music cache directly, so it depends on Awake having created it.
    /// </summary>
    public AudioClip FindMusicObjectByName(string name)
    {
        if (m_dicMusicAudioClip.ContainsKey(name) == true)
        {
            return m_dicMusicAudioClip[name];
        }

        return null;
    }
    #endregion
    #region ------------------- SFX 2D & 3D -------------------
    /// <summary>
    /// Unloads the cached SFX clips, removes every 2D SFX source component and returns every
    /// tracked 3D SFX object to the pooler. Destroy takes effect at the end of the frame, but the
    /// list is cleared at once so none of those sources is handed out again; the next PlaySFX2D
    /// adds a fresh component.
    /// </summary>
    public void ClearAllSFXClip()
    {
        if (m_dicSFXAudioClip != null)
        {
            foreach (var pair in m_dicSFXAudioClip)
            {
                Resources.UnloadAsset(pair.Value);
            }

            m_dicSFXAudioClip.Clear();
        }

        if (m_lsSFX2DAudioSource != null)
        {
            for (int i = 0; i < m_lsSFX2DAudioSource.Count; ++i)
            {
                Destroy(m_lsSFX2DAudioSource[i]);
            }
            m_lsSFX2DAudioSource.Clear();
        }

        if (m_lsSFX3DAudioSource != null)
        {
            for (int i = 0; i < m_lsSFX3DAudioSource.Count; ++i)
            {
                CPoolerManager.Instance.ReturnAudio3D(m_lsSFX3DAudioSource[i]);
            }
            m_lsSFX3DAudioSource.Clear();
        }
    }

    /// <summary>
    /// Same path handling and caching as LoadMusicClip, without returning the clip; an existing
    /// entry for soundFile skips the load.
    /// </summary>
    public void LoadSFXClip(string path, string soundFile)
    {
        path = path.TrimEnd('/');
        path = path + "/";

        if (FindSfxObjectByName(soundFile) != null)
        {
            return;
        }

        AudioClip clip = Resources.Load<AudioClip>(path + soundFile);
        if (clip == null)
        {
            return;
        }

        m_dicSFXAudioClip[clip.name] = clip;
    }

    /// <summary>
    /// Returns the first 2D SFX source that has no clip, or that is not playing and has time 0,
    /// which excludes one paused partway through. Null entries are skipped. If none qualifies, a
    /// new component is added and kept: with all ten initial sources busy, the next call creates an
    /// eleventh.
    /// </summary>
    public AudioSource GetFreeSFXAudioSource()
    {
        if (m_lsSFX2DAudioSource == null)
        {
            m_lsSFX2DAudioSource = new List<AudioSource>();
            return InitNewSFXAudioSource();
        }

        for (int i = 0; i < m_lsSFX2DAudioSource.Count; ++i)
        {
            if (m_lsSFX2DAudioSource[i] == null)
            {
                continue;
            }

            if (m_lsSFX2DAudioSource[i].clip == null)
            {
                return m_lsSFX2DAudioSource[i];
            }

            if (m_lsSFX2DAudioSource[i].isPlaying == false && m_lsSFX2DAudioSource[i].time == 0)
            {
                return m_lsSFX2DAudioSource[i];
            }
        }

        return InitNewSFXAudioSource();
    }

    /// <summary>
    /// Adds an AudioSource to this object with playOnAwake off and registers it. The list must
    /// already exist, which Awake and GetFreeSFXAudioSource ensure.
    /// </summary>
    AudioSource InitNewSFXAudioSource()
    {
        AudioSource source = this.gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        m_lsSFX2DAudioSource.Add(source);
        return source;
    }

    /// <summary>
    /// Returns null for a name not loaded, or when the cache was never created.
    /// </summary>
    public AudioClip FindSfxObjectByName(string name)
    {
        if (m_dicSFXAudioClip == null)
        {
            return null;
        }

        if (m_dicSFXAudioClip.ContainsKey(name) == true)
        {
            return m_dicSFXAudioClip[name];
        }

        return null;
    }
    #endregion
    #region ------------------- VOICE 2D & 3D -------------------
    /// <summary>
    /// Voice counterpart of ClearAllSFXClip: unloads cached clips, removes 2D voice components and
    /// returns tracked 3D voice objects to the pooler.
    /// </summary>
    public void ClearAllVoiceClip()
    {
        if (m_dicVoiceAudioClip != null)
        {
            foreach (var pair in m_dicVoiceAudioClip)
            {
                Resources.UnloadAsset(pair.Value);
            }

            m_dicVoiceAudioClip.Clear();
        }

        if (m_lsVoice2DAudioSource != null)
        {
            for (int i = 0; i < m_lsVoice2DAudioSource.Count; ++i)
            {
                Destroy(m_lsVoice2DAudioSource[i]);
            }
            m_lsVoice2DAudioSource.Clear();
        }

        if (m_lsVoice3DAudioSource != null)
        {
            for (int i = 0; i < m_lsVoice3DAudioSource.Count; ++i)
            {
                CPoolerManager.Instance.ReturnAudio3D(m_lsVoice3DAudioSource[i]);
            }
            m_lsVoice3DAudioSource.Clear();
        }
    }

    public void LoadVoiceClip(string path, string soundFile)
    {
        path = path.TrimEnd('/');
        path = path + "/";

        if (FindVoiceObjectByName(soundFile) != null)
        {
            return;
        }

        AudioClip clip = Resources.Load<AudioClip>(path + soundFile);
        if (clip == null)
        {
            return;
        }

        m_dicVoiceAudioClip[clip.name] = clip;
    }

    /// <summary>
    /// Same selection rule as GetFreeSFXAudioSource, applied to the voice list.
    /// </summary>
    public AudioSource GetFreeVoiceAudioSource()
    {
        if (m_lsVoice2DAudioSource == null)
        {
            m_lsVoice2DAudioSource = new List<AudioSource>();
            return InitNewVoiceAudioSource();
        }

        for (int i = 0; i < m_lsVoice2DAudioSource.Count; ++i)
        {
            if (m_lsVoice2DAudioSource[i] == null)
            {
                continue;
            }

            if (m_lsVoice2DAudioSource[i].clip == null)
            {
                return m_lsVoice2DAudioSource[i];
            }

            if (m_lsVoice2DAudioSource[i].isPlaying == false && m_lsVoice2DAudioSource[i].time == 0)
            {
                return m_lsVoice2DAudioSource[i];
            }
        }

        return InitNewVoiceAudioSource();
    }

    AudioSource InitNewVoiceAudioSource()
    {
        AudioSource source = this.gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        m_lsVoice2DAudioSource.Add(source);
        return source;
    }

    public AudioClip FindVoiceObjectByName(string name)
    {
        if (m_dicVoiceAudioClip == null)
        {
            return null;
        }

        if (m_dicVoiceAudioClip.ContainsKey(name) == true)
        {
            return m_dicVoiceAudioClip[name];
        }

        return null;
    }
    #endregion
    #region ------------------- EVENT HELPER -------------------
    /// <summary>
    /// Creates the event for a new name on first use, so listeners can be added before anything
    /// invokes that name.
    /// </summary>
    public void AddAudioEvent(string name, UnityAction<string> action)
    {
        if (m_pDictionaryEvent.ContainsKey(name))
        {
            m_pDictionaryEvent[name].AddListener(action);
        }
        else
        {
            m_pDictionaryEvent.Add(name, new StringUnityAction());
            m_pDictionaryEvent[name].AddListener(action);
        }
    }

    /// <summary>
    /// An unknown name is ignored; removing the last listener leaves an empty event in the
    /// dictionary.
    /// </summary>
    public void RemoveAudioEvent(string name, UnityAction<string> action)
    {
        if (m_pDictionaryEvent.ContainsKey(name))
        {
            m_pDictionaryEvent[name].RemoveListener(action);
        }
    }

    /// <summary>
    /// Calls every listener registered under name with value; a name never added is ignored.
    /// </summary>
    public void InvokeAudioEvent(string name, string value)
    {
        if (m_pDictionaryEvent.ContainsKey(name))
        {
            m_pDictionaryEvent[name].Invoke(value);
        }
    }
    #endregion
    #region ------------------- DELEGATE -------------------
    /// <summary>
    /// Unity calls this after a scene loads. Only the 3D SFX tracking list is emptied, without
    /// ReturnAudio3D, so a later ClearAllSFXClip returns only objects played after the load; the
    /// voice list is kept.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        m_lsSFX3DAudioSource.Clear();
    }
    #endregion

    #region ------------------- APHARSE END -------------------
    /// <summary>
    /// Drops all cached clips, then queues the menu music. A 1 s fade-out of any other current clip
    /// comes first. A then fades in over 1 s with no fade-out (a 60 s A gives 1, 59 and 0), and B
    /// follows with no fade-in and loops. If A or B is already on the 2D source, both calls return
    /// without queuing.
    /// </summary>
    public void OnActionpharseEnd()
    {
        ClearAllMusicClip();
        ClearAllSFXClip();
        ClearAllVoiceClip();

        Instance.PlayMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_MAIN_MENU_A, 1, 0, false,
            CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_MAIN_MENU_B);

        Instance.PlayNextMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_MAIN_MENU_B, 0, 1, true,
            CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_MAIN_MENU_A);
    }
    #endregion

    #region ------------------- API -------------------
    /// <summary>
    /// Lazily creates a GameObject named CAudioManager with this component. AddComponent runs Awake
    /// right away, so the caches and sources exist before the instance is returned. Awake never
    /// sets s_Instance, so a CAudioManager placed in a scene is not the one returned here.
    /// </summary>
    public static CAudioManager Instance
    {
        get
        {
            lock (s_SingletonLock)
            {
                if (s_Instance == null)
                {
                    s_SingletonGameObject = new GameObject();
                    s_SingletonGameObject.name = "CAudioManager";
                    s_Instance = s_SingletonGameObject.AddComponent<CAudioManager>();
                }

                return s_Instance;
            }
        }
    }

    /// <summary>
    /// Only forgets the reference. The existing GameObject stays alive, and the next Instance
    /// access creates another one.
    /// </summary>
    public static void DestroyInstance()
    {
        s_Instance = null;
    }

    /// <summary>
    /// Builds everything the other methods rely on: the mixer, source lists, clip caches, event
    /// table, the 2D music source and the initial 2D SFX and voice sources, all on this object.
    /// DontDestroyOnLoad keeps it through scene loads.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        // AUDIO MIXER
        m_pAudioMixer = Resources.Load("Audios/Mixers/MainMixers") as AudioMixer;

        // SOUND & MUSIC
        m_lsSFX2DAudioSource = new List<AudioSource>();
        m_lsSFX3DAudioSource = new List<GameObject>();
        m_lsVoice2DAudioSource = new List<AudioSource>();
        m_lsVoice3DAudioSource = new List<GameObject>();
        if (m_dicMusicAudioClip == null) { m_dicMusicAudioClip = new Dictionary<string, AudioClip>(); }
        if (m_dicSFXAudioClip == null) { m_dicSFXAudioClip = new Dictionary<string, AudioClip>(); }
        if (m_dicVoiceAudioClip == null) { m_dicVoiceAudioClip = new Dictionary<string, AudioClip>(); }

        m_pDictionaryEvent = new Dictionary<string, StringUnityAction>();

        // BACKGROUND MUSIC
        m_pMusic2DAudioSource = this.gameObject.AddComponent<AudioSource>();
        m_pMusic2DAudioSource.playOnAwake = false;

        // MAKE SURE THE NUMBER OF AUDIO SOURCE MUST BE THE MINIMUM OR MORE
        if (m_nAmountAudioSource <= 0)
        {
            // Being a ushort, the count can only be 0 here; raising it to 1 guarantees at least
            // one source of each kind.
            m_nAmountAudioSource = 1;
        }

        // INIT AUDIO SOURCE
        for (int i = 0; i < m_nAmountAudioSource; ++i)
        {
            // With the default of 10 this adds 10 SFX and 10 voice sources, 21 AudioSources in all
            // counting the music source.
            InitNewSFXAudioSource();
            InitNewVoiceAudioSource();
        }
    }

    void Update()
    {
        // The 2D music queue advances only through this call, by the frame's elapsed time.
        Music2DUpdate(Time.deltaTime);
        Music3DUpdate(Time.deltaTime);
    }
    #endregion
}
