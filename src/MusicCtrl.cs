using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Plays looping menu music, or cycles through the game tracks one after another, skipping playback
/// while either volume is zero.
/// </summary>
public class MusicCtrl : MonoBehaviour
{
    public Slider sldMusicVol; // громкость музыки в настройках игры

    public AudioClip menuMusic;
    public AudioClip[] gMusicLst;

    private AudioSource audioSrc;

    /// <summary>
    /// Starts at 0, but PlayMusicGame advances before playing, so the first game track played is
    /// index 1 when the list has more than one entry.
    /// </summary>
    private int curGMusicID = 0; // ID of current game music track

    //------------------------------------------------------------------------------

    // Use this for initialization
    void Awake()
    {
        // get AudioSource component
        audioSrc = GetComponent<AudioSource>();
    }

    //------------------------------------------------------------------------------

    public void PlayMusicMenu()
    { // play a music theme

        // The coroutine is started by name, so it must also be stopped by the same string
        // name, whatever the volume; otherwise the watcher would keep playing game tracks in the
        // menu.
        StopCoroutine("DoCheckGameMusic");
        if (audioSrc.isPlaying) { audioSrc.Stop(); }
        if (CheckVolume())
        {
            audioSrc.clip = menuMusic;
            audioSrc.loop = true;
            audioSrc.Play();
        }
    }

    //------------------------------------------------------------------------------

    public void PlayMusicGame()
    {
        if (CheckVolume())
        {
            if (audioSrc.isPlaying) { audioSrc.Stop(); }
            SetNextgMusicID();
            audioSrc.clip = gMusicLst[curGMusicID];
            // Loop is off so that the track ends and the watcher coroutine can move to the next
            // one.
            audioSrc.loop = false;
            audioSrc.Play();
            // Each call starts another watcher and nothing stops the earlier one, so repeated
            // calls run several polls in parallel.
            StartCoroutine("DoCheckGameMusic");
        }
    }

    //------------------------------------------------------------------------------

    void SetNextgMusicID()
    { // set next music track
        // Wraps around, for example with 3 tracks the order is 1, 2, 0, 1 and so on. An empty
        // gMusicLst makes the indexing below throw.
        if (curGMusicID < (gMusicLst.Length - 1)) { curGMusicID += 1; }
        else { curGMusicID = 0; }
    }

    //------------------------------------------------------------------------------

    void CheckGameMusic()
    { // check if the game music is playing and select next track

        // isPlaying also becomes false when the audio is paused or stopped, so a stop from
        // elsewhere while this runs will also skip to the next track.
        if (!audioSrc.isPlaying)
        {
            // switch selection of game music
            SetNextgMusicID();
            audioSrc.clip = gMusicLst[curGMusicID];
            audioSrc.Play();
        }
    }

    IEnumerator DoCheckGameMusic()
    {
        while (true)
        {
            CheckGameMusic();
            // Polls once per second, so there can be up to about one second of silence between
            // tracks.
            yield return new WaitForSeconds(1.0f);
        }
    }

    //------------------------------------------------------------------------------

    public void OnSldMusicVolChange()
    {
        audioSrc.volume = sldMusicVol.value;
        if (CheckVolume())
        {
            // Raising the volume from zero always resumes the menu theme, even during a game.
            if (!audioSrc.isPlaying) { PlayMusicMenu(); }
        }
        else { if (audioSrc.isPlaying) { audioSrc.Stop(); } }
    }

    //------------------------------------------------------------------------------

    bool CheckVolume()
    { // check if the volume is not equal to zero
        // Both the global listener volume and this source's volume must be above zero; otherwise
        // nothing is started.
        return (AudioListener.volume > 0) && (audioSrc.volume > 0);
    }

    //------------------------------------------------------------------------------

    void OnDestroy()
    {
        StopCoroutine("DoCheckGameMusic");
        if (audioSrc.isPlaying) { audioSrc.Stop(); }
    }

    //------------------------------------------------------------------------------
}
