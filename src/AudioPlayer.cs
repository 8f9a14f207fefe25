using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Class for playing audio sounds.
[RequireComponent(typeof(AudioSource))]
public class AudioPlayer : MonoBehaviour
{

    public static AudioPlayer Instance;
    //All game sounds.
    private Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Keyed by postfix, so each postfix has at most one looping object.
    /// </summary>
    private SortedList<string, GameObject> loopObjectsList = new SortedList<string, GameObject>();

    //AudioSource object for one shot sounds.
    public AudioSource oneShotSoundsSource;
    //AudioSource object for background music, rain etc.
    public AudioSource loopSoundSource;
    /// <summary>
    /// MuteSounds affects only these sources; the one-shot and loop sources are muted only if they
    /// are also listed here.
    /// </summary>
    public AudioSource[] sources;

    //Remaining delay of the delayed loop.
    private float delayedLoopPlay = 0;
    //Sound clip of the delayed loop.
    private AudioClip delayedLoopClip;
    //Sound clip of the delayed sound.
    private AudioClip delayedClip;
    //Bool flag for stopping the delayed loop. Some function conditions.
    private bool canStop = false;

    void Awake()
    {
        Instance = this;
        GetAllSounds();
    }

    //Count decreasing of the delayed loop.
    void Update()
    {
        // canStop false means the delayed loop was cancelled, so the countdown halts.
        if (delayedLoopPlay > 0 && canStop)
        {
            delayedLoopPlay -= Time.deltaTime;
            if (delayedLoopPlay <= 0)
            {
                delayedLoopPlay = 0;
                // Goes through the immediate path, which does nothing if the main loop source is
                // already playing.
                PlayLoopSound(delayedLoopClip);
            }

        }

    }

    //Load all files from Resources/Sounds folder.
    void GetAllSounds()
    {
        // Every asset here is cast to AudioClip and added by name, so the folder must hold only
        // clips with unique names, or Awake throws.
        object[] temp = Resources.LoadAll("Sounds");
        //If something was found.
        if (temp.Length > 0)
        {
            //Add found sounds to our dictionary structure.
            foreach (object o in temp)
            {
                AudioClip clip = (AudioClip)o;
                sounds.Add(clip.name, clip);
            }
        }
        else
        {
            //Else print message in console.
            Debug.LogWarning("Can't find sounds in dir _assets/Resources/Sounds_!");
        }
    }

    //Play one shot sound effect.
    public void PlaySound(AudioClip clip)
    {
        if (clip)
        {
            if (sounds.ContainsKey(clip.name))
            {
                // Plays the stored clip with that name, so a clip that is not in Resources/Sounds
                // is refused even if it is assigned.
                oneShotSoundsSource.PlayOneShot(sounds[clip.name]);
            }
            else
                Debug.LogWarning("Can't find audioclip with name : " + clip.name);
        }
        else
            Debug.LogWarning("Audioclip not attached to script");
    }

 
    //Play effects like rain etc.
    public void PlayLoopSound(AudioClip clip, float delay = 0, string postfix="")
    {
        if (clip)
        {
            if (sounds.ContainsKey(clip.name))
            {
                if (delay == 0)
                {
                    if (postfix == string.Empty)
                    {
                        // A loop that is already playing is not replaced; call StopLoopSound()
                        // first to switch clips.
                        if (!loopSoundSource.isPlaying)
                        {
                            loopSoundSource.clip = sounds[clip.name];
                            loopSoundSource.loop = true;
                            loopSoundSource.Play();
                        }
                    }
                    else if (!loopObjectsList.ContainsKey(postfix))
                    {
                        CreateLoopObject(clip, postfix);
                    }
                }
                else
                {
                    // The delayed path ignores postfix and always ends on the main loop source; a
                    // new delay replaces any pending one.
                    delayedLoopPlay = delay;
                    delayedLoopClip = clip;
                    canStop = true;
                }

            }
            else
                Debug.LogWarning("Can't find audioclip with name : " + clip.name);
        }
        else
            Debug.LogWarning("Audioclip not attached to script");
    }

    //Create GameObjects with sounds
    void CreateLoopObject(AudioClip clip, string postfix)
    {
        GameObject go = new GameObject();
        go.transform.parent = this.transform;
        go.AddComponent<AudioSource>();
        go.name = "LoopSoundObject_" + postfix;
        go.GetComponent<AudioSource>().clip = sounds[clip.name];
        go.GetComponent<AudioSource>().loop = true;
        go.GetComponent<AudioSource>().Play();
        loopObjectsList.Add(postfix, go);

    }

    //Stop loop sound effect.
    public void StopLoopSound(string postfix = "")
    {
        if (postfix == string.Empty)
        {
            loopSoundSource.Stop();
            loopSoundSource.loop = false;
            loopSoundSource.clip = null;
            // Stopping the main loop also cancels a pending delayed loop.
            StopDelayedSound();
        }
        else
        {
            if (loopObjectsList.ContainsKey(postfix))
            {
                // An unknown postfix is ignored.
                Destroy(loopObjectsList[postfix].gameObject);
                loopObjectsList.Remove(postfix);
            }
        }
    }

    //Stop the delayed sound clip.
    void StopDelayedSound()
    {
        if (canStop)
        {
            canStop = false;
            delayedLoopPlay = 0;
            delayedLoopClip = null;
        }
    }

    public void MuteSounds(bool flag)
    {
        foreach(AudioSource source in sources)
        {
            source.mute = flag;
        }
    }

    public void SetLoopPitch(float value)
    {
        // Pitch affects only the main loop, while SetLoopVolume also reaches the postfix loop
        // objects.
        loopSoundSource.pitch = value;
    }

    public void SetLoopVolume(float value)
    {
        loopSoundSource.volume = value;
        if(loopObjectsList.Count > 0)
            foreach(GameObject go in loopObjectsList.Values)
            {
                go.GetComponent<AudioSource>().volume = value;
            }
    }


}
