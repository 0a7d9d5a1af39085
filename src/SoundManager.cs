/*
 * Plays the game's music and sound effects from a clip table filled by index, and fades overall
 * and music volume. Awake loads the clips into a 64-slot array, restores the saved music position
 * and sets the global listener volume; Start then plays the looping track in slot 31 when music is
 * enabled. OnAudio creates the sources when none are assigned. The source at musicSourceIndex
 * carries music, effects without a position take the first idle source from 1 to 5, and effects
 * with a position get a temporary object that removes itself. OnSound and the music calls first
 * check the soundOn or musicOn switch.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

    [System.NonSerialized]
    public Transform myTransform;
    [System.NonSerialized]
    public AudioClip[] sounds;
    /// <summary>
    /// musicSourceIndex starts at 0, while the effect loops below use only indices 1 through
    /// numOfSources - 1.
    /// </summary>
    public AudioSource[] sources;

    /// <summary>
    /// OnAudio and OnSound index sources up to numOfSources - 1, so the array needs at least this
    /// many entries.
    /// </summary>
    int numOfSources = 6;
    /// <summary>
    /// Shared loop counter for OnAudio and InitSources; InitSources finishes before the loop in
    /// OnAudio reuses it.
    /// </summary>
    int i;
    AudioListener listener;

    public bool immortal;
    public float gameVolume = 1;
    public float musicVolume = 0.33f;
    [System.NonSerialized]
    public float music_time;
    [System.NonSerialized]
    public int musicSourceIndex;

    float dotFactor;

    /// <summary>
    /// Creates sources on first use, then stops every effect source and clears its loop flag, and
    /// raises the listener volume over two seconds.
    /// </summary>
    public void OnAudio () {
        if (sources.Length == 0) InitSources ();
        for (i = 1; i < numOfSources; i++) {
            sources[i].loop = false;
            sources[i].Stop ();
        }
        FadeAudio (Fade.In, 2);
    }

    public void FadeAudio (Fade _fade, float _timer) {
        if (_fade == Fade.In)
            StartCoroutine(FadeAudio(0, gameVolume, _timer));
        else
            StartCoroutine(FadeAudio(gameVolume, 0, _timer));
    }

    /// <summary>
    /// Ramps the global listener volume linearly over _timer seconds: with a 2 second timer at 60
    /// frames per second, t grows by about 0.0083 a frame and the fade takes about 120 frames.
    /// </summary>
    public System.Collections.IEnumerator FadeAudio (float _from, float _to, float _timer) {
        float t = 0;
        while (t < 1) {
            t += Time.deltaTime * (1/_timer);
            AudioListener.volume = _from + (_to - _from) * t;
            yield return null;
        }
    }

    /// <summary>
    /// The saved position is reset to 0 on every call, but the fade-in seeks to the music_time
    /// value loaded in Awake.
    /// </summary>
    public void FadeMusic (Fade _fade, float _timer) {
        if (!Common.@object.musicOn) return;
        PlayerPrefs.SetFloat("music_time", 0);
        if (_fade == Fade.In) {
            sources[musicSourceIndex].time = music_time;
            StartCoroutine(FadeMusic(0, musicVolume, _timer));
        }
        else
            StartCoroutine(FadeMusic(musicVolume, 0, _timer));
    }

    /// <summary>
    /// Same linear ramp as FadeAudio, applied to the music source's own volume instead of the
    /// listener.
    /// </summary>
    public System.Collections.IEnumerator FadeMusic (float _from, float _to, float _timer) {
        if (!Common.@object.musicOn) yield break;
        float t = 0;
        while (t < 1) {
            t += Time.deltaTime * (1 / _timer);
            sources[musicSourceIndex].volume = _from + (_to - _from) * t;
            yield return null;
        }
    }

    /// <summary>
    /// With music off this only stops the music source; otherwise it loads clip _index and plays it
    /// looping at _volume.
    /// </summary>
    public void OnMusic (int _index, float _volume) {
        if (!Common.@object.musicOn) sources[musicSourceIndex].Stop ();
        else {
            sources[musicSourceIndex].clip = sounds[_index];
            sources[musicSourceIndex].Play ();
            sources[musicSourceIndex].loop = true;
            sources[musicSourceIndex].volume = _volume;
        }
    }

    /// <summary>
    /// Player hits are silent here; other hits pick clip 7, 8 or 9, since the upper bound of
    /// Random.Range is exclusive for ints, and play at half volume with up to 0.2 extra pitch.
    /// </summary>
    public void OnMeleeHit (float _pitch, bool _player) {
        if (_player) return;
        OnSound (Random.Range (7, 10), _pitch + Random.value * 0.2f, 0.5f);
    }

    /// <summary>
    /// Picks one of clips 41 to 46 and plays it at the hit position.
    /// </summary>
    public void OnTakeDamage (float _pitch, Vector3 _pos, bool _player) {
        if (_player) return;
        OnSound(Random.Range(41, 47), _pitch + Random.value * 0.2f, _pos);
    }

    /// <summary>
    /// These overloads fill in defaults; a zero position selects the non-positional path.
    /// </summary>
    public void OnSound(int _index, float _pitch, Vector3 _pos) { OnSound(_index, _pitch, false, 1f, _pos); }
    public void OnSound(int _index, float _pitch) { OnSound(_index, _pitch, false, 1f, Vector3.zero); }
    public void OnSound(int _index, float _pitch, float _volume) { OnSound(_index, _pitch, false, _volume, Vector3.zero); }
    public void OnSound(int _index, float _pitch, bool _loop, float _volume) { OnSound(_index, _pitch, _loop, _volume, Vector3.zero); }
    public void OnSound (int _index, float _pitch, bool _loop, float _volume, Vector3 _pos) {
        if (!Common.@object.soundOn) return;

        // A zero vector means no position, so a sound placed exactly at the world origin also
        // plays non-positionally.
        if (_pos.magnitude != 0) {
            // Cosine of the angle between the sound and this object as seen from the world origin:
            // the same direction gives 1, 60 degrees gives 0.5 and halves the volume, and beyond
            // about 84 degrees the value is under 0.1 and the sound is dropped. If this object
            // sits at the origin its normalized position is zero, so every positional sound is
            // dropped.
            dotFactor = Vector3.Dot(_pos.normalized, myTransform.position.normalized);
            if (dotFactor < 0.1f) return;
            _volume *= dotFactor;
            Play3DSound (_index, _pitch, _volume, _pos);
        } else {
            // Takes the first idle effect source, and the sound is skipped if all five are busy.
            // Loop is only ever set to true here, so a looping sound holds its source until
            // OnAudio clears the flag and stops it.
            for (int n = 1; n < numOfSources; n++)
                if (!sources[n].isPlaying) {
                    sources[n].clip = sounds[_index];
                    sources[n].pitch = _pitch;
                    sources[n].volume = _volume;
                    if (_loop) sources[n].loop = true;
                    sources[n].Play();
                    break;
                }
        }
    }

    public void Play3DSound (int _index, float _pitch, float _volume, Vector3 _pos) {
        // Returns early for empty slots in the clip table.
        if (!sounds[_index]) return;
        GameObject oneShot = new GameObject("One shot audio");
        oneShot.transform.position = _pos;
        AudioSource audioSource = (AudioSource)oneShot.AddComponent(typeof(AudioSource));
        audioSource.clip = sounds[_index];
        audioSource.volume = _volume;
        audioSource.pitch = _pitch;
        audioSource.Play();
        // Lifetime is clip length divided by pitch because a higher pitch plays faster: a 2 second
        // clip at pitch 1.25 is removed after 1.6 seconds.
        Object.Destroy(oneShot, audioSource.clip.length / _pitch);
    }

	void Awake () {
        myTransform = transform;
        music_time  = PlayerPrefs.GetFloat ("music_time");
        listener    = (AudioListener)gameObject.GetComponent ("AudioListener");
        AudioListener.volume = gameVolume;
        // An immortal manager keeps this object and its sources across scene loads.
        if (immortal) DontDestroyOnLoad (gameObject);
        InitSounds ();
    }

    void Start () {
        // Slot 31 holds the music track loaded in InitSounds.
        if (Common.@object.musicOn) OnMusic (31, musicVolume);
    }

    /// <summary>
    /// Adds numOfSources new AudioSource components to this object and replaces the array with
    /// them; positional falloff runs from distance 1 to 8.
    /// </summary>
    public void InitSources () {
        sources = new AudioSource[numOfSources];
        for(i = 0; i < numOfSources; i++) {
            sources[i] = (AudioSource)gameObject.AddComponent ("AudioSource");
            sources[i].loop = false;
            sources[i].playOnAwake = false;
            sources[i].minDistance = 1;
            sources[i].maxDistance = 8;
        }
    }

    public void InitSounds () {
        // Indices not assigned below, including 0, stay null; callers choose clips by these fixed
        // numbers, such as 7 to 9 and 41 to 46 for the random voice picks.
        sounds = new AudioClip[64];
        sounds [0] = null;
        sounds[1] = (AudioClip)Resources.Load("sounds/weapons/magmaShot");
        sounds[2] = (AudioClip)Resources.Load("sounds/weapons/plasmaShot");
        sounds[3] = (AudioClip)Resources.Load("sounds/weapons/laserShot");
        sounds[4] = (AudioClip)Resources.Load("sounds/weapons/bansheeShot");
        sounds[5] = (AudioClip)Resources.Load("sounds/weapons/explode");
        sounds[6] = (AudioClip)Resources.Load("sounds/weapons/missileShot");

        sounds[7] = (AudioClip)Resources.Load("sounds/voices/alien_melee_01");
        sounds[8] = (AudioClip)Resources.Load("sounds/voices/alien_melee_02");
        sounds[9] = (AudioClip)Resources.Load("sounds/voices/alien_melee_03");
        
        sounds[11] = (AudioClip)Resources.Load("sounds/env/amb01");
        sounds[12] = (AudioClip)Resources.Load("sounds/env/amb02");
        sounds[14] = (AudioClip)Resources.Load("sounds/env/portal_timer");
        sounds[15] = (AudioClip)Resources.Load("sounds/env/pickup");
        sounds[16] = (AudioClip)Resources.Load("sounds/env/charge");
        sounds[17] = (AudioClip)Resources.Load("sounds/env/jump");
        sounds[18] = (AudioClip)Resources.Load("sounds/env/bonus_spawn");
        sounds[19] = (AudioClip)Resources.Load("sounds/env/bonus_pickup");

        sounds[20] = (AudioClip)Resources.Load("sounds/hud/tapA");
        sounds[21] = (AudioClip)Resources.Load("sounds/hud/tapB");
        sounds[22] = (AudioClip)Resources.Load("sounds/env/charge_babe");
        sounds[23] = (AudioClip)Resources.Load("sounds/env/change");

        sounds[31] = (AudioClip)Resources.Load("sounds/music/genuine");
        
        sounds[38] = (AudioClip)Resources.Load("sounds/voices/alien_babe");
        sounds[39] = (AudioClip)Resources.Load("sounds/voices/alien_kamikaze1");
        sounds[40] = (AudioClip)Resources.Load("sounds/voices/alien_heh");

        sounds[41] = (AudioClip)Resources.Load("sounds/voices/alien_01");
        sounds[42] = (AudioClip)Resources.Load("sounds/voices/alien_02");
        sounds[43] = (AudioClip)Resources.Load("sounds/voices/alien_03");
        sounds[44] = (AudioClip)Resources.Load("sounds/voices/alien_04");
        sounds[45] = (AudioClip)Resources.Load("sounds/voices/alien_05");
        sounds[46] = (AudioClip)Resources.Load("sounds/voices/alien_06");

        sounds[51] = (AudioClip)Resources.Load("sounds/electro01");
        sounds[52] = (AudioClip)Resources.Load("sounds/electro02");
        sounds[53] = (AudioClip)Resources.Load("sounds/electro03");
        sounds[54] = (AudioClip)Resources.Load("sounds/electro04");
    }
}
