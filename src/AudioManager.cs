/*
 * Central sound player. On awake it loads every clip under the Audio resources folder into a
 * name-keyed dictionary and loads the mixer. It then routes the two attached sources to the
 * Ambient and FX mixer groups, starts the menu music and builds a pool of extra sources. Start
 * applies the saved music and effects preferences as mute states through mixer parameters. Simple
 * one-shots go through the shared fx source, while one-shots with volume, pitch or pan take a
 * pooled source that a coroutine deactivates after the clip ends. SetEffectFloat changes mixer
 * values but leaves a muted channel untouched.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public class AudioManager : SingletonBase<AudioManager>
{
    # region variables
    /// <summary>
    /// Filled by CreateAudioEntries and keyed by clip name; every play and lookup goes through it.
    /// </summary>
    public Dictionary<string, AudioClip> audioEntries;

    private Utils.DynamicGameObjectPool _audioSourcePool;

    private Transform _transform;

    //Main background music audiosource
    public AudioSource ambient;

    //One shot effects audiosource (gameobject ref)
    public AudioSource fx;

    //Mixer
    public AudioMixer audioMixer;

    public string basicMusicFile = string.Empty;
    public string menuMusicFile = string.Empty;

    /// <summary>
    /// Name of the clip on the ambient source; ChangeMusic compares against it so a repeat request
    /// does not restart the song.
    /// </summary>
    private string _currentMusicFile = string.Empty;
    /// <summary>
    /// Kept so SetEffectFloat does not raise the volume of a muted channel.
    /// </summary>
    private bool musicMuted = false;
    private bool fxMuted = false;

    /// Mixer values section ////////////////////////////
    /// <summary>
    /// Audiomixer value for fxVol applied when FX are unmuted
    /// </summary>
    private float sfxVolume;

    /// <summary>
    /// Audiomixer reference to change CarEngineVol in runtime
    /// </summary>
    private float carEngineVolume = -2;
    ///////////////////////////////////////////////////////		
    #endregion //Variables

    #region Initialization
    protected override void OnAwake()
    {
        // Order matters: CreateAudioEntries also loads the mixer, which InitAudioSources and
        // InitAudioSourcePool need for their output groups.
        base.OnAwake();
        _transform = transform;
        CreateAudioEntries();
        InitAudioSources();
        InitAudioSourcePool();
    }

    void Start()
    {
        // GetInt returns 0 for a missing key, so music and effects start muted until the
        // preference is saved as 1.
        if (PlayerPrefs.GetInt("MusicEnabled") == 1)
        {
            UnMuteMusic();
        }
        else
        {
            MuteMusic();
        }

        if (PlayerPrefs.GetInt("SoundFXEnabled") == 1)
        {
            UnMuteFX();
        }
        else
        {
            MuteFX();
        }
        //Unimportant line below, just for debugging reasons.
        float whatsCurentVol;
        audioMixer.GetFloat("ambientVol", out whatsCurentVol);
        Debug.Log("Music file: " + _currentMusicFile + " Music vol: " + whatsCurentVol);
    }
    #endregion //Initialization

    #region Public methods
    public void ChangeMusic(string songName)
    {
        if (songName.Equals(_currentMusicFile))
        {
            return;
        }

        var newAudio = GetAudioClip(songName);
        // An unknown name logs an error in GetAudioClip and leaves the current music playing.
        if (newAudio != null)
        {
            if (ambient.isPlaying)
                ambient.Stop();

            ambient.clip = audioEntries[songName];
            ambient.Play();

            _currentMusicFile = songName;
        }
    }

    public void FXPlayOneShot(string audioID, bool playInMenu = false)
    {
        // Demo mode silences these effects unless the caller passes playInMenu.
        if (!playInMenu && GameManager.Instance.matchSettings.demoMode)
        {
            return;
        }

        if (audioEntries.ContainsKey(audioID))
        {
            fx.PlayOneShot(audioEntries[audioID]);
        }
        else
        {
            Debug.LogError("ERROR!!! soundfile with a name: " + audioID + " doesn't exist in audioentries!");
        }
    }

    public void FXPlayOneShot(string audioID, float volume, float pitch = 1f, float pan = 0f, bool playInMenu = false)
    {
        if (!playInMenu && GameManager.Instance.matchSettings.demoMode)
        {
            return;
        }

        if (audioEntries.ContainsKey(audioID))
        {
            // Each call takes its own pooled source, so its volume, pitch and pan do not affect
            // other sounds playing at the same time.
            GameObject audioSourceObj = _audioSourcePool.AcquireObject();
            AudioSource audioSource = audioSourceObj.GetComponent<AudioSource>();

            AudioClip clip = audioEntries[audioID];

            audioSource.clip = clip;
            audioSource.volume = volume;
            audioSource.pitch = pitch;
            audioSource.panStereo = pan;

            audioSource.Play();

            // Pitch changes playback time: at 0.5 the clip plays twice as long.
            StartCoroutine(ReturnAudioSourceToPool(audioSourceObj, clip.length / Mathf.Abs(pitch)));
        }
        else
        {
            Debug.LogError("ERROR!!! soundfile with a name: " + audioID + " doesn't exist in audioentries!");
        }
    }

    public void PlayRandomFXOneShot(string[] fxSoundFileNames)
    {
        // A float range rounded to an int gives an index from 0 to Length-1. With three names the
        // range is 0 to 2.0, so 0 and 2 each get about a quarter of the draws and 1 about half.
        int rnd = Mathf.RoundToInt(Random.Range(0.0f, fxSoundFileNames.Length - 1.0f));
        FXPlayOneShot(fxSoundFileNames[rnd]);
    }

    public void PlayRandomFXOneShot(string[] fxSoundFileNames, float volume, float pitch, float pan)
    {
        int rnd = Mathf.RoundToInt(Random.Range(0.0f, fxSoundFileNames.Length - 1.0f));
        FXPlayOneShot(fxSoundFileNames[rnd], volume, pitch, pan);
    }

    public AudioClip GetAudioClip(string audioClipName)
    {
        if (audioEntries.ContainsKey(audioClipName))
        {
            return audioEntries[audioClipName];
        }
        else
        {
            Debug.LogError("ERROR!!! Requested audio clip doesn't exist in audio resources! " + audioClipName);
        }
        return null;
    }

    public void MuteFX()
    {
        // -80 dB is the mixer floor and is used as silence; the car engine group is muted along
        // with effects.
        audioMixer.SetFloat("fxVol", -80.0f);
        audioMixer.SetFloat("carEngineVol", -80.0f);
        fxMuted = true;

        Debug.Log("Mute FX");
    }

    public void UnMuteFX()
    {
        // Restores the stored levels rather than 0 dB; carEngineVolume starts at -2 dB.
        audioMixer.SetFloat("fxVol", sfxVolume);
        audioMixer.SetFloat("carEngineVol", carEngineVolume);
        fxMuted = false;
        Debug.Log("Unmute FX");
    }

    public void MuteMusic()
    {
        audioMixer.SetFloat("ambientVol", -80.0f);
        musicMuted = true;

        Debug.Log("Mute Music");
    }

    public void UnMuteMusic()
    {
        // Music always unmutes to 0 dB, not to any earlier level.
        audioMixer.SetFloat("ambientVol", 0.0f);
        musicMuted = false;
        Debug.Log("Unmute Music");
    }

    public void SetEffectFloat(string floatParam, float value)
    {
        // Only writes to ambientVol and fxVol are blocked while muted; carEngineVol and other
        // parameters still change.
        if (musicMuted && floatParam.Equals("ambientVol"))
        {
            return;
        }

        if (fxMuted && floatParam.Equals("fxVol"))
        {
            return;
        }

        audioMixer.SetFloat(floatParam, value);
    }
    #endregion //Public methods

    #region Private methods
    private void InitAudioSourcePool()
    {
        GameObject pooledObject = new GameObject("Pooled Audiosource");
        AudioSource aSource = pooledObject.AddComponent<AudioSource>();
        // FindMatchingGroups returns an array and index 0 is taken, so a group matching FX must
        // exist. The pool is parented under this object.
        aSource.outputAudioMixerGroup = audioMixer.FindMatchingGroups("FX")[0];
        _audioSourcePool = new Utils.DynamicGameObjectPool(pooledObject, 10 ,10 ,_transform);
    }

    // Loads each AudioClip from the Audio resources folder.
    private void CreateAudioEntries()
    {
        audioEntries = new Dictionary<string, AudioClip>();
        AudioClip[] allAudioFiles = Resources.LoadAll<AudioClip>("Audio");

        for(int i = 0; i< allAudioFiles.Length; i++)
        {
            if(!audioEntries.ContainsKey(allAudioFiles[i].name))
            {
                audioEntries.Add(allAudioFiles[i].name, allAudioFiles[i]);
            }
            else
            {
                Debug.LogError("ERROR!!! Audio entries already has an entry with a key " + allAudioFiles[i].name);
            }
        }
        // Loads the mixer here, replacing any inspector value, so this must run before the sources
        // are routed.
        audioMixer = Resources.Load ("AudioMixer1") as AudioMixer;
    }

    private void InitAudioSources()
    {
        // If either source is unassigned, both are taken from this object's components in order:
        // first ambient, second fx. Fewer than two components throws.
        if(ambient == null || fx == null)
        {
            AudioSource [] sources = GetComponents<AudioSource >();
            ambient = sources[0];
            fx = sources[1];
        }

        ambient.loop = true;
        ambient.playOnAwake = false;
        ambient.outputAudioMixerGroup = audioMixer.FindMatchingGroups("Ambient")[0];

        fx.loop = false;
        fx.playOnAwake = false;
        fx.outputAudioMixerGroup = audioMixer.FindMatchingGroups("FX")[0];
        // Starts the menu music at once; Start may then mute it through the mixer.
        ChangeMusic(menuMusicFile);
    }

    private IEnumerator ReturnAudioSourceToPool(GameObject audioSourceObj, float delay)
    {
        // Waits out the clip length adjusted for pitch, then deactivates the object; that is the
        // only step taken to hand it back.
        yield return new WaitForSeconds(delay);
        audioSourceObj.SetActive(false);
    }
    #endregion //Private Methods
}
