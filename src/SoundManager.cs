using UnityEngine;

/// <summary>
/// Keeps one AudioSource per kind of sound, because setting a clip and calling Play on a source
/// cuts off whatever it was playing.
/// </summary>
public class SoundManager : MonoBehaviour
{
    //this script keeps the different audio sources (two sound fx sources, a match sound source, a bonus sound source and a music channel)
    //via these audio sources sound can be played without overlapping.

    public static SoundManager instance = null; //SoundManager instance so the SoundManager class can be called from other scripts. Useful for integrated communication.
    
    public AudioSource efxSource;

    //As there needs to be 2 sound fx playing at the same time, instead of music occasionally, there is a second audio source. Mixer functions wont be enough.
    public AudioSource efxSource2;

    public AudioSource musicSource;

    public AudioSource matchSoundSource;

    public AudioSource bonusSoundSource;

    //the variables below are used for a sound effect, while destroying 1x1 element
    public float lastMatchTime;

    public float currentMatchTime;

    public float lowPitchRange = .9f;

    public float highPitchRange = 1.1f;

    public float lastPitch = .9f;

    public float pitchIncrease = .05f;

    //Refers to the very first awakening of the project, main manager calls the necessary elements.
    private void Awake()
    {
        //in singleton pattern, there needs to be exactly ONE SoundManager so if current instance is null, this object becomes the instance
        if (instance == null)
        {
            instance = this;
        }

        //If current instance of Sound Manager is somehow not this object, then the current object will be destroyed
        else if (instance != this)
        {
            // Destroy takes effect at the end of the frame, so the lines below still run on a
            // duplicate before it is removed.
            Destroy(gameObject);
        }

        //No destroy on load will occur.
        DontDestroyOnLoad(gameObject);

        //get player settings
        GetPlayerSettings();
    }

    //standart function for one-time plays
    public void PlaySingle(AudioClip clip)
    {
        // PlayRandomized shares efxSource and leaves a random pitch on it, so the pitch is reset
        // here.
        efxSource.pitch = 1f;
        efxSource.clip = clip;
        efxSource.Play();
    }

    //function to be used for contribution to dual sound fx
    public void PlaySecondaryFX(AudioClip clip)
    {
        efxSource2.clip = clip;
        efxSource2.Play();
    }

    //function to be used for bonus sound fx
    public void PlayBonusSound(AudioClip clip)
    {
        bonusSoundSource.clip = clip;
        bonusSoundSource.Play();
    }

    //plays a sound fx with a random pitch to make the game more lively.
    public void PlayRandomized(AudioClip clip)
    {
        // UnityEngine.Random.Range with floats includes both ends, giving 0.9 to 1.1 by default.
        efxSource.pitch = Random.Range(lowPitchRange, highPitchRange);
        efxSource.clip = clip;
        efxSource.Play();
    }

    //function to be called for match sound fx - pitch will be arranged accordingly dependent on whether match sound was triggered within 2 seconds
    public void PlayMatchSound(AudioClip clip)
    {
        // currentMatchTime starts at 0, so a first match within 2 seconds of launch climbs from
        // lastPitch instead of starting fresh.
        lastMatchTime = currentMatchTime;

        currentMatchTime = Time.time;

        if (currentMatchTime - lastMatchTime > 2)
        {
            //reset lastPitch to a random start value
            float randomStartPitch = Random.Range(lowPitchRange, highPitchRange);
            matchSoundSource.pitch = randomStartPitch;
            lastPitch = randomStartPitch;
            matchSoundSource.clip = clip;
            matchSoundSource.Play();
        }
        else
        {
            // Each quick match raises the pitch by pitchIncrease, and past 2 it drops back to 1.
            // Starting from 1.0 at 0.05 a step, about 20 quick matches reach 2.0 and the next one
            // wraps to 1.
            float currentPitch = lastPitch + pitchIncrease;
            if (currentPitch > 2)
            {
                currentPitch = 1;
            }
            matchSoundSource.pitch = currentPitch;
            lastPitch = currentPitch;
            matchSoundSource.clip = clip;
            matchSoundSource.Play();
        }
    }

    public void GetPlayerSettings()
    {
        // On first run the key is created as on, and the mute flags are left as they are set on
        // the sources.
        if (!PlayerPrefs.HasKey("SoundFXOn"))
        {
            PlayerPrefs.SetInt("SoundFXOn", 1); //sound fx on

            PlayerPrefs.Save();
        }
        else
        {
            // Only 0 mutes; any other stored value counts as on.
            if (PlayerPrefs.GetInt("SoundFXOn") == 0)
            {
                efxSource.mute = true;
                efxSource2.mute = true; //dual sound fx
                matchSoundSource.mute = true;
                bonusSoundSource.mute = true;
            }
            else
            {
                efxSource.mute = false;
                efxSource2.mute = false;
                matchSoundSource.mute = false;
                bonusSoundSource.mute = false;
            }
        }

        if (!PlayerPrefs.HasKey("MusicOn"))
        {
            PlayerPrefs.SetInt("MusicOn", 1); //music on

            PlayerPrefs.Save();
        }
        else
        {
            if (PlayerPrefs.GetInt("MusicOn") == 0)
            {
                musicSource.mute = true;
            }
            else
            {
                musicSource.mute = false;
            }
        }
    }
}
