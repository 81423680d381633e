/*
 * Plays the game's music and sound effects from one scene object that other code reaches through
 * the static Instance. Each music track has its own AudioSource. PlayBGM starts a track only after
 * Silence halts all four, so at most one track is heard at a time, and Win and Miss just silence
 * them. Effects share the single SFX_Player source and are fired with PlayOneShot, so several can
 * overlap. Start asks GameManager.Profile to update the mixers, so that profile must exist by the
 * first frame.
 */
using UnityEngine;
using UnityEngine.Audio;

public enum BGM {
    Play,
    Create,
    Place,
    Menu,
    Win,
    Miss
}
public enum SFX {
    Goal,
    Pop,
    Side,
    Turn,
    Select,
    SelectSoft,
    Back,
    JingleWin,
    JingleMiss,
    SuccessfulPurchase,
    FailedPurchase,
    Whoosh,
    Party,
    Question,
    Place
}
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if more than one AudioManager wakes, the last one to assign wins.
    /// </summary>
    public static AudioManager Instance;

    public AudioSource BGM_Play;
    public AudioSource BGM_Create;
    public AudioSource BGM_Place;
    public AudioSource BGM_Menu;

    public AudioSource SFX_Player;

    public AudioClip SFX_Select;
    public AudioClip SFX_SelectSoft;
    public AudioClip SFX_Back;
    public AudioClip SFX_JingleMiss;
    public AudioClip SFX_JingleWin;
    public AudioClip SFX_SuccessfulPurchase;
    public AudioClip SFX_FailedPurchase;
    public AudioClip SFX_Whoosh;
    public AudioClip SFX_Place;
    public AudioClip SFX_Pop;
    public AudioClip SFX_Goal;

    public AudioMixer mixer;

    void Awake()
    {
        Instance = this;
    }

    void Start() {
        GameManager.Profile.UpdateMixers();
    }

    /// <summary>
    /// Play and Place are stopped, while Create and Menu are only paused and so keep their playback
    /// position.
    /// </summary>
    void Silence() {
        BGM_Play.Stop();
        BGM_Create.Pause();
        BGM_Place.Stop();
        BGM_Menu.Pause();
    }

    /// <summary>
    /// A track that is already playing is left alone, so calling PlayBGM every frame with the same
    /// value never restarts it.
    /// </summary>
    void PlayIfNotPlaying(AudioSource audioSource) {
        if(!audioSource.isPlaying) {
            Silence();
            audioSource.Play();
        }
    }

    /// <summary>
    /// PlayOneShot on the shared source lets a new effect start without cutting off one that is
    /// still sounding.
    /// </summary>
    public void PlaySFX(SFX sfx) {
        switch (sfx)
        {
            case SFX.Goal:
                SFX_Player.PlayOneShot(SFX_Goal);
                break;
            case SFX.Pop:
                SFX_Player.PlayOneShot(SFX_Pop);
                break;
            case SFX.Select:
                SFX_Player.PlayOneShot(SFX_Select);
                break;
            case SFX.SelectSoft:
                SFX_Player.PlayOneShot(SFX_SelectSoft);
                break;
            case SFX.Back:
                SFX_Player.PlayOneShot(SFX_Back);
                break;
            case SFX.JingleWin:
                SFX_Player.PlayOneShot(SFX_JingleWin);
                break;
            case SFX.JingleMiss:
                SFX_Player.PlayOneShot(SFX_JingleMiss);
                break;
            case SFX.SuccessfulPurchase:
                SFX_Player.PlayOneShot(SFX_SuccessfulPurchase);
                break;
            case SFX.FailedPurchase:
                SFX_Player.PlayOneShot(SFX_FailedPurchase);
                break;
            case SFX.Whoosh:
                SFX_Player.PlayOneShot(SFX_Whoosh);
                break;
            case SFX.Place:
                SFX_Player.PlayOneShot(SFX_Place);
                break;
        }
    }

    /// <summary>
    /// Maps each BGM value to its source; Win and Miss have no track of their own and leave the
    /// game silent.
    /// </summary>
    public void PlayBGM(BGM bgm) {
        switch (bgm)
        {
            case BGM.Play:
                PlayIfNotPlaying(BGM_Play);
                break;
            case BGM.Create:
                PlayIfNotPlaying(BGM_Create);
                break;
            case BGM.Place:
                PlayIfNotPlaying(BGM_Place);
                break;
            case BGM.Menu:
                PlayIfNotPlaying(BGM_Menu);
                break;
            case BGM.Win:
                Silence();
                break;
            case BGM.Miss:
                Silence();
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
