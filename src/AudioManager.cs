using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the music and the sound effects at the volumes of the options, through one
/// AudioSourceController for music and one for effects. Kept across scene loads as
/// PersistentSingleton says.
/// </summary>
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Music and effects each need their own object, as a controller drives the AudioSource beside
    /// it.
    /// </summary>
    [SerializeField] private AudioSourceController bgmSource;
    [SerializeField] private AudioSourceController sfxSource;

    /// <summary>
    /// Played from the start and after loading any scene but GameLevel, which plays its stage's
    /// music.
    /// </summary>
    [Header("Music")]
    [SerializeField] private AudioClipData menuMusic;
    [SerializeField] private AudioClipData gameOverMusic;
    [SerializeField] private AudioClipData fanfareMusic;

    [Header("Sound Effects")]
    [SerializeField] private AudioClip confirmSFX;
    [SerializeField] private AudioClip cancelSFX;
    [SerializeField] private AudioClip navigationSFX;
    [SerializeField] private AudioClip playerHealSFX;
    [SerializeField] private AudioClip playerHurtSFX;
    [SerializeField] private AudioClip shieldChargedSFX;
    [SerializeField] private AudioClip shieldConsumedSFX;
    [SerializeField] private AudioClip shieldWarningSFX;
    [SerializeField] private AudioClip specialChargedSFX;

    public static AudioManager Instance { get; private set; }

    public AudioClipData GameOverMusic => gameOverMusic;
    public AudioClipData FanfareMusic => fanfareMusic;
    public AudioClip ConfirmSFX => confirmSFX;
    public AudioClip CancelSFX => cancelSFX;
    public AudioClip NavigationSFX => navigationSFX;
    public AudioClip PlayerHealSFX => playerHealSFX;
    public AudioClip PlayerHurtSFX => playerHurtSFX;
    public AudioClip ShieldChargedSFX => shieldChargedSFX;
    public AudioClip ShieldConsumedSFX => shieldConsumedSFX;
    public AudioClip ShieldWarningSFX => shieldWarningSFX;
    public AudioClip SpecialChargedSFX => specialChargedSFX;

    private AudioClipData currentMusic;

    /// <summary>
    /// The part of GameCore.BgmVolume the music plays at, as the last FadeBGM left it.
    /// </summary>
    private float bgmLevel = 1;

    /// <summary>
    /// The part of GameCore.SfxVolume the last effect plays at.
    /// </summary>
    private float sfxLevel = 1;

    private Coroutine bgmFade;
    private bool started;

    private void Awake()
    {
        if (!PersistentSingleton.Keep(this, Instance)) return;

        Instance = this;
        GameCore.CurrentBGMVolumeChanged += ApplyBgmVolume;
        GameCore.CurrentSFXVolumeChanged += ApplySfxVolume;
        SceneManager.activeSceneChanged += SceneChanged;
    }

    private void Start()
    {
        started = true;
        PlayBGM(menuMusic);
    }

    private void OnDestroy()
    {
        GameCore.CurrentBGMVolumeChanged -= ApplyBgmVolume;
        GameCore.CurrentSFXVolumeChanged -= ApplySfxVolume;
        SceneManager.activeSceneChanged -= SceneChanged;
    }

    private void SceneChanged(Scene previous, Scene next)
    {
        // The first scene's music is started by Start, once the sources are set up.
        if (started && next.buildIndex != (int)GameCore.Scenes.GameLevel)
        {
            PlayBGM(menuMusic);
        }
    }

    /// <summary>
    /// One effect plays at a time: a new one cuts the last. A null clip is ignored.
    /// </summary>
    public void PlaySFX(AudioClip clip, float volume = 1)
    {
        if (clip == null)
        {
            return;
        }

        sfxLevel = volume;
        sfxSource.Play(clip, sfxLevel * GameCore.SfxVolume);
    }

    /// <summary>
    /// Plays the music at full BGM volume from its start, or lets it go on if it is already
    /// playing. Null stops the music.
    /// </summary>
    public void PlayBGM(AudioClipData music)
    {
        StopFade();
        bgmLevel = 1;
        if (music != null && music == currentMusic && bgmSource.IsPlaying)
        {
            bgmSource.Volume = GameCore.BgmVolume;
            return;
        }

        currentMusic = music;
        bgmSource.Play(music, GameCore.BgmVolume);
    }

    /// <summary>
    /// Fades the music to target (a part of the BGM volume, 0 to 1) over duration seconds of
    /// unscaled time.
    /// </summary>
    public void FadeBGM(float target, float duration = 0.5f)
    {
        StopFade();
        bgmLevel = target;
        if (duration <= 0)
        {
            bgmSource.Volume = bgmLevel * GameCore.BgmVolume;
            return;
        }

        bgmFade = StartCoroutine(bgmSource.Fade(bgmLevel * GameCore.BgmVolume, duration));
    }

    /// <summary>
    /// Jumps the music past its intro to the loop start.
    /// </summary>
    public void SkipIntro()
    {
        bgmSource.SkipIntro();
    }

    private void StopFade()
    {
        if (bgmFade != null)
        {
            StopCoroutine(bgmFade);
            bgmFade = null;
        }
    }

    private void ApplyBgmVolume()
    {
        StopFade();
        bgmSource.Volume = bgmLevel * GameCore.BgmVolume;
    }

    private void ApplySfxVolume()
    {
        sfxSource.Volume = sfxLevel * GameCore.SfxVolume;
    }
}
