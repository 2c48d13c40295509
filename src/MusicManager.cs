/*
 * Plays music from a list of ID-tagged clips on one AudioSource that Start adds to this
 * GameObject. TransitionMusic fades the current track out and a new looping track in, and
 * PlayOneShot plays a non-looping sting and then resumes a returning track from a saved position.
 * Each fade runs as a coroutine, and each new fade request first stops all running coroutines.
 * Clip volumes are scaled by a master volume that is kept in PlayerPrefs.
 */
using System;
using System.Collections;
using UnityEngine;

internal class MusicManager : MonoBehaviour
{
    /// <summary>
    /// Created in Start, so any method here that uses it fails if it is called before Start has
    /// run.
    /// </summary>
    private AudioSource m_musicSource;

    public Clip[] m_clips;

    /// <summary>
    /// The clip last started; null after a sting with no returning clip, which makes IsPlaying
    /// false and keeps SetMasterVolume from touching the source.
    /// </summary>
    private Clip m_playingClip;

    /// <summary>
    /// Track to resume after the current sting. Together with a non-looping source, it tells
    /// PlayOneShot that a sting is already playing.
    /// </summary>
    private Clip m_returningClip;

    private float m_returnStartTime;

    private float m_masterVolume = 1f;

    private static MusicManager g_instance = null;

    public MusicManager()
    {
        return;
    }

    private void Awake()
    {
        g_instance = this;
        return;
    }

    /// <summary>
    /// The fade rate comes from the starting volume, so the fade lasts about fadeOutTime: volume
    /// 0.8 with fadeOutTime 2 drops 0.4 per second. The 0.1 floor avoids dividing by zero, so a
    /// time of 0 gives a fade of about a tenth of a second.
    /// </summary>
    private IEnumerator FadeOutIn(string clipID, float fadeOutTime, float fadeInTime)
    {
        float fadeOutRate = this.m_musicSource.volume / Mathf.Max(fadeOutTime, 0.1f);
        while (this.m_musicSource.volume > 0f)
        {
            this.m_musicSource.volume = this.m_musicSource.volume - fadeOutRate * Time.deltaTime;
            yield return 0;
        }
        MusicManager.Clip clip = this.FindClip(clipID);
        this.m_musicSource.clip = clip.m_clip;
        this.m_musicSource.Play();
        this.m_musicSource.loop = true;
        this.m_playingClip = clip;
        float targetVolume = clip.m_volume * this.m_masterVolume;
        float fadeInRate = targetVolume / Mathf.Max(fadeInTime, 0.1f);
        while (this.m_musicSource.volume < targetVolume)
        {
            this.m_musicSource.volume = this.m_musicSource.volume + fadeInRate * Time.deltaTime;
            yield return 0;
        }
        // The last step can overshoot, so the volume is pinned to the exact target.
        this.m_musicSource.volume = targetVolume;
    }

    /// <summary>
    /// Returns the first clip whose ID matches; with no match it logs an error and returns null.
    /// </summary>
    private MusicManager.Clip FindClip(string id)
    {
        MusicManager.Clip[] clips = this.m_clips;
        for (int i = 0; i < clips.Length; i++)
        {
            MusicManager.Clip clip = clips[i];
            if (clip.m_id == id)
            {
                return clip;
            }
        }
        Debug.LogError(string.Concat("COUNLDNT FIND CLIP ", id));
        return null;
    }

    public float GetMasterVolume()
    {
        return this.m_masterVolume;
    }

    public bool IsPlaying(string clipID)
    {
        Assert.Test(this.FindClip(clipID) != null, string.Concat("NO CLIP OF TYPE", clipID), null);
        return (this.m_playingClip == null ? false : this.m_playingClip.m_id == clipID);
    }

    /// <summary>
    /// Switches at once to the clip's full scaled volume, with no fade.
    /// </summary>
    public void PlayMusic(string clipID)
    {
        MusicManager.Clip clip = this.FindClip(clipID);
        this.m_musicSource.clip = clip.m_clip;
        this.m_musicSource.volume = clip.m_volume * this.m_masterVolume;
        this.m_musicSource.loop = true;
        this.m_musicSource.Play();
        this.m_playingClip = clip;
    }

    public void PlayOneShot(string clipID)
    {
        base.StopAllCoroutines();
        // A sting is in progress when the source isn't looping and a returning clip is set. A new
        // sting then goes back to that same track and position instead of returning to the
        // interrupted sting.
        bool inSting = !this.m_musicSource.loop && this.m_returningClip != null;
        // Otherwise the sting returns to the current track at its current playback time.
        base.StartCoroutine(this.PlayOneShot_Co(clipID, inSting ? this.m_returningClip : this.m_playingClip, inSting ? this.m_returnStartTime : this.m_musicSource.time));
    }

    public void PlayOneShot(string clipID, string returningClipID)
    {
        base.StopAllCoroutines();
        // The named returning clip restarts from its beginning.
        base.StartCoroutine(this.PlayOneShot_Co(clipID, this.FindClip(returningClipID), 0f));
    }

    private IEnumerator PlayOneShot_Co(string clipID, MusicManager.Clip returningClip, float returnStartTime)
    {
        // The fade-out takes about 0.1 seconds whatever the current volume is.
        float fadeOutRate = this.m_musicSource.volume / 0.1f;
        while (this.m_musicSource.volume > 0f)
        {
            this.m_musicSource.volume = this.m_musicSource.volume - fadeOutRate * Time.deltaTime;
            yield return 0;
        }
        MusicManager.Clip clip = this.FindClip(clipID);
        this.m_musicSource.clip = clip.m_clip;
        this.m_musicSource.Play();
        this.m_musicSource.loop = false;
        this.m_musicSource.volume = clip.m_volume * this.m_masterVolume;
        this.m_returningClip = returningClip;
        this.m_returnStartTime = returnStartTime;
        this.m_playingClip = clip;
        // With no returning clip, the sting plays once and nothing counts as playing afterwards.
        if (returningClip == null)
        {
            this.m_playingClip = null;
            yield break;
        }
        // isPlaying turns false once the non-looping sting has finished.
        while (this.m_musicSource.isPlaying)
        {
            yield return 0;
        }
        this.m_musicSource.clip = returningClip.m_clip;
        this.m_musicSource.Play();
        this.m_musicSource.loop = true;
        this.m_musicSource.time = returnStartTime;
        this.m_playingClip = returningClip;
        float targetVolume = returningClip.m_volume * this.m_masterVolume;
        // The volume is still the sting's level here. It rises by targetVolume per second, so a
        // climb from silence takes one second; if the sting was louder, the loop is skipped and
        // the assignment below lowers the volume at once.
        while (this.m_musicSource.volume < targetVolume)
        {
            this.m_musicSource.volume = this.m_musicSource.volume + targetVolume * Time.deltaTime;
            yield return 0;
        }
        this.m_musicSource.volume = targetVolume;
    }

    public void SetMasterVolume(float volume)
    {
        this.m_masterVolume = volume;
        PlayerPrefs.SetFloat("MusicMasterVolume", this.m_masterVolume);
        if (this.m_playingClip != null)
        {
            this.m_musicSource.volume = this.m_playingClip.m_volume * this.m_masterVolume;
        }
    }

    /// <summary>
    /// Restores the saved master volume before the theme starts. Needs a clip with ID "ThemeMusic"
    /// in m_clips.
    /// </summary>
    private void Start()
    {
        if (PlayerPrefs.HasKey("MusicMasterVolume"))
        {
            this.m_masterVolume = PlayerPrefs.GetFloat("MusicMasterVolume");
        }
        this.m_musicSource = base.gameObject.AddComponent<AudioSource>();
        this.m_musicSource.loop = true;
        this.PlayMusic("ThemeMusic");
    }

    public static MusicManager Instance()
    {
        return MusicManager.g_instance;
    }

    /// <summary>
    /// Does nothing when asked for the clip that is already playing. The default times of 0 give
    /// the 0.1-second minimum fades.
    /// </summary>
    public void TransitionMusic(string clipID, float fadeOutTime = 0f, float fadeInTime = 0f)
    {
        if (this.m_playingClip != null && clipID == this.m_playingClip.m_id)
        {
            return;
        }
        base.StopAllCoroutines();
        base.StartCoroutine(this.FadeOutIn(clipID, fadeOutTime, fadeInTime));
    }

    [Serializable]
    public class Clip
    {
        public string m_id;

        public AudioClip m_clip;

        public float m_volume = 1f;

        public Clip()
        {
        }
    }
}
