/*
 * A single persistent component plays one-shot sound effects and layered background music. Start
 * keeps the first instance alive across scene loads and makes any later copy destroy itself. It
 * loads the saved volumes into two reactive properties that push changes to live sources, and it
 * builds the enum-to-clip map and the shared music sets in BGM. Each effect plays on its own copy
 * of basePlayer, which Update destroys once it has finished; playing an effect also ducks the
 * music. A BGMLoop starts all of its loop layers together after the intro, and Update fades the
 * selected layer in and the others out, so a layer switch is a crossfade and not a restart.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class AudioPlayer : MonoBehaviour
{
    /// <summary>
    /// Every value except None has one clip in NameOfSEToSEClip. None is the default transition
    /// sound for PlayBGM and SwitchTo, and PlaySE ignores it, so a switch with no named sound is
    /// silent.
    /// </summary>
    public enum NameOfSE
    {
        All_checkpoints, Block_break, Block_crack, Box_Break, Brickblock, Cancel, Catch, Checkpoint,
        Decision, Delete, Error, Goal, Jump, Jump_miss, Jumpblock, Key, Key_open_high,
        Miss, Power_off, Power_on, Putting, To_edit, To_play, Save, Sensor_off, Sensor_on
        , None
    };
    /// <summary>
    /// Assigned only in Start of the surviving instance; PlaySEClip reads its value for each new
    /// effect source.
    /// </summary>
    public ReactiveProperty<float> VolumeSE; //これ用いて他objの音を上げ下げできる。例) AudioPlayer.VolumeSE.Value = 0.2f;
    public ReactiveProperty<float> VolumeBGM; //CursorController._player.VolumeBGM.Value = 0.2f;とかで音を小さくできる。
    [SerializeField]
    GameObject basePlayer; //inspector上でBGMplayerを入れる
    [SerializeField]
    AudioClip all_checkpoints, block_break, block_crack, box_break, brickblock, cancel, catch_block, checkpoint,
    decision, delete, error, goal, jump, jump_miss, jumpblock, key, key_open_high,
    miss, power_off, power_on, putting, to_edit, to_play, save, sensor_off, sensor_on;
    //上記配列は それぞれ赤字のenum変数と対応してる

    //下記はBGMのアタッチ
    [SerializeField]
    AudioClip
    ZENDENIA_intro, ZENDENIA_loop, level0_menu, level0_intro, level0_edit, level0_play,
    level1_menu, level1_intro, level1_edit, level1_play, level2_menu, level2_intro
    , level2_edit, level2_play, level3_menu, level3_intro, level3_edit, level3_play
    , level4_menu, level4_intro, level4_edit, level4_play;

    /// <summary>
    /// Filled in Start with the five level sets in order, for GetLevelMusic.
    /// </summary>
    static BGMLoop[] levelMusic;
    List<AudioClip> zendeniaClip, gameClip; //BGMのリストと、ゲーム内テーマのリスト。

    /// <summary>
    /// Set to BGM.Silence at the end of Start; PlayBGM replaces it and stops the old set first.
    /// </summary>
    public BGMLoop currentBGM; //現在再生中の音楽を保持し、必要に応じて更新するctrler
    public BGMLoop zendeniaSwitcher, gameSwitcher;  //ZENDENIA,Gameパートのテーマを決め、再生し、必要に応じて更新するctrler
    /// <summary>
    /// Holds one entry per effect that has not yet finished, so that volume changes can reach it;
    /// Update removes finished entries.
    /// </summary>
    List<AudioSource> seSources = new List<AudioSource>(0); //SEを入れるリスト

    /// <summary>
    /// None has no entry, which is why PlaySE returns before the lookup.
    /// </summary>
    Dictionary<NameOfSE, AudioClip> NameOfSEToSEClip;

    void Start()
    {
        // Find only sees objects that already carry this name. The first instance renames itself
        // below, so any later AudioPlayer destroys its own object and skips the rest of Start.
        GameObject obj = GameObject.Find("AudioPlayer");
        if (obj != null) //2個目以降はDestroy
        {
            Destroy(this.gameObject);
            return;
        }
        else //初回
        {
            gameObject.name = "AudioPlayer"; //foundできるように名前を付与しとく
            // The effect and music sources are children of this object, so they survive scene
            // changes with it.
            DontDestroyOnLoad(this.gameObject);

            //初期ロードはここで
            PlayerData data = PlayerData.Load();
            VolumeSE = new ReactiveProperty<float>(data.volumeSE);
            VolumeBGM = new ReactiveProperty<float>(data.volumeBGM);

            // UniRx calls a subscriber at once with the current value. At that moment seSources is
            // empty and currentBGM is still null, so the first call changes nothing and only later
            // changes reach sources.
            VolumeSE.Subscribe(
                (float volume) =>
                {
                    foreach (AudioSource source in seSources)
                        source.volume = volume;
                }
            );

            VolumeBGM.Subscribe(
                (float volume) =>
                {
                    if (currentBGM != null)
                    {
                        // This only changes the target volume; the next UpdateVolumes fades the
                        // selected layer toward it.
                        currentBGM.SetMaxVolume(volume);
                    }
                }
            );


        }

        NameOfSEToSEClip = new Dictionary<NameOfSE, AudioClip>()
        {
            {NameOfSE.All_checkpoints, all_checkpoints},
            {NameOfSE.Block_break, block_break},
            {NameOfSE.Block_crack, block_crack},
            {NameOfSE.Box_Break, box_break},
            {NameOfSE.Brickblock, brickblock},
            {NameOfSE.Cancel, cancel},
            {NameOfSE.Catch, catch_block},
            {NameOfSE.Checkpoint, checkpoint},
            {NameOfSE.Decision, decision},
            {NameOfSE.Delete, delete},
            {NameOfSE.Error, error},
            {NameOfSE.Goal, goal},
            {NameOfSE.Jump, jump},
            {NameOfSE.Jump_miss, jump_miss},
            {NameOfSE.Jumpblock, jumpblock},
            {NameOfSE.Key, key},
            {NameOfSE.Key_open_high, key_open_high},
            {NameOfSE.Miss, miss},
            {NameOfSE.Power_off, power_off},
            {NameOfSE.Power_on, power_on},
            {NameOfSE.Putting, putting},
            {NameOfSE.To_edit, to_edit},
            {NameOfSE.To_play, to_play},
            {NameOfSE.Save, save},
            {NameOfSE.Sensor_off, sensor_off},
            {NameOfSE.Sensor_on, sensor_on}

        };

        // Silence has no intro and no loops, so starting it creates no sources and plays nothing.
        BGM.Silence = new BGMLoop(null, new List<AudioClip>(0));
        BGM.ZENDENIA = new BGMLoop(ZENDENIA_intro, new List<AudioClip>(1){ZENDENIA_loop});
        // Loop index 0 is menu, 1 is edit and 2 is play, which are the indices that
        // SwitchToEditMode and SwitchToPlayMode use.
        BGM.Level0 = new BGMLoop(level0_intro, new List<AudioClip>(4){level0_menu,level0_edit,level0_play});
        BGM.Level1 = new BGMLoop(level1_intro, new List<AudioClip>(4){level1_menu,level1_edit,level1_play});
        BGM.Level2 = new BGMLoop(level2_intro, new List<AudioClip>(4){level2_menu,level2_edit,level2_play});
        BGM.Level3 = new BGMLoop(level3_intro, new List<AudioClip>(4){level3_menu,level3_edit,level3_play});
        BGM.Level4 = new BGMLoop(level4_intro, new List<AudioClip>(4){level4_menu,level4_edit,level4_play});
        levelMusic = new BGMLoop[]{BGM.Level0, BGM.Level1, BGM.Level2, BGM.Level3, BGM.Level4};
        currentBGM = BGM.Silence;
    }

    public static BGMLoop GetLevelMusic(int packNumber)
    {
        // Pack numbers wrap around the five sets; for example, pack 7 gives 7 % 5 = 2, which is
        // Level2.
        return levelMusic[packNumber % levelMusic.Length];
    }

    void Update()
    {

        // i advances only when nothing is removed, because RemoveAt shifts the next entry into
        // slot i.
        for (int i = 0; i < seSources.Count;)
        {
            // An effect counts as finished once it has stopped and its playback time is back at
            // zero.
            if (seSources[i].time == 0.0f && !seSources[i].isPlaying)
            {
                Destroy(seSources[i].gameObject);
                seSources.RemoveAt(i);
            }
            else
                i++;
        }

        if (currentBGM != null)
        {
            // This starts the current set the first time it is seen. After that it returns without
            // work, so per-frame calls only run the fades, which dt scales to the frame time.
            currentBGM.EnsurePlaying(basePlayer, this.gameObject);
            currentBGM.UpdateVolumes(Time.deltaTime);
        }
    }



    public void PlaySE(NameOfSE nameOfSE)
    {
        if (nameOfSE == NameOfSE.None)
        {
            return;
        }

        AudioClip SE = NameOfSEToSEClip[nameOfSE];

        PlaySEClip(SE);
    }

    public void PlaySEClip(AudioClip SE)
    {
        // Each new copy carries its own AudioSource, so a sound that is still playing is not cut
        // off.
        GameObject partPlayer = Instantiate(basePlayer); //もし連続で指示が来たらかぶっちゃうので、それ防止用
        // Parented under the persistent object so the source survives scene loads until Update
        // removes it.
        partPlayer.transform.parent = gameObject.transform;
        partPlayer.name = "SEPlayer(" + SE.name + ")";

        AudioSource part = partPlayer.GetComponent<AudioSource>();
        part.clip = SE;

        part.volume = VolumeSE.Value;

        part.Play();
        seSources.Add(part);

        // Ducking drops every music layer to at most 85% of its maximum, after which UpdateVolumes
        // fades the selected layer back up.
        currentBGM.Duck();
    }

    public void PlayBGM(BGMLoop music, int loopNumber = 0, NameOfSE transition = NameOfSE.None)
    {
        // Sets are compared by reference, so passing the set that is already playing only changes
        // the volume and the layer.
        if (currentBGM != music)
        {
            if (currentBGM != null)
            {
                currentBGM.EnsureStopped();
            }
            currentBGM = music;
        }

        currentBGM.SetMaxVolume(VolumeBGM.Value);
        // A freshly started set opens on the layer index it last held; SwitchTo then moves the
        // index, and UpdateVolumes crossfades to loopNumber.
        currentBGM.EnsurePlaying(basePlayer, this.gameObject);
        currentBGM.SwitchTo(loopNumber, transition);
    }

    //他過程から使用する際は、AudioPlayer obj = AudioPlayer.Get();。そのうえで上記のplaySEとplayBGMなどをobjの中のclassをたどって呼ぶ
    public static AudioPlayer Get()
    {
        // Looks the instance up by name on every call, so it depends on the renamed survivor from
        // Start.
        return GameObject.Find("AudioPlayer").GetComponent<AudioPlayer>();
    }

    public void SwitchToPlayMode()
    {
        currentBGM.SwitchTo(2, NameOfSE.To_play);
    }

    public void SwitchToEditMode()
    {
        currentBGM.SwitchTo(1, NameOfSE.To_edit);
    }

    public void SwitchLoop(int i)
    {
        currentBGM.SwitchTo(i);
    }

    /// <summary>
    /// Owns the sources of one piece of music, which is an optional intro plus parallel loop
    /// layers. Only the layer at index is audible, and index persists across stops and starts.
    /// </summary>
    public class BGMLoop
    {
        AudioClip intro;
        List<AudioClip> loops;
        AudioSource introSource;
        List<AudioSource> loopSources;
        int index;
        bool isPlaying;
        /// <summary>
        /// FADE_SPEED sets how fast a volume moves toward its target, DUCK is the fraction of
        /// maxVolume that an effect cuts the music to, and FADE_CLAMP is the distance at which a
        /// fade snaps to its target.
        /// </summary>
        float FADE_SPEED = 2.0f,
            DUCK = 0.85f,
            FADE_CLAMP = 0.1f,
            maxVolume = 1f;

        public BGMLoop(AudioClip initIntro, List<AudioClip> initLoops)
        {
            intro = initIntro;
            loops = initLoops;
            index = 0;
            loopSources = new List<AudioSource>(0);
            isPlaying = false;
        }

        public void SetMaxVolume(float v)
        {
            maxVolume = v;
        }

        public void Duck()
        {
            // A stopped set keeps references to destroyed sources, so ducking is skipped until it
            // plays again.
            if (!isPlaying)
                return;
            if (intro != null)
                applyDuck(introSource);

            foreach (AudioSource source in loopSources)
            {
                applyDuck(source);
            }
        }

        /// <summary>
        /// Returns true only when this call created and started the sources.
        /// </summary>
        public bool EnsurePlaying(GameObject basePlayer, GameObject parent)
        {
            if (isPlaying)
            {
                return false;
            }
            startPlaying(basePlayer, parent);
            isPlaying = true;
            return true;
        }

        public bool EnsureStopped()
        {
            Debug.Log("EnsureStopped");
            if (!isPlaying)
            {
                return false;
            }
            stopPlaying();
            isPlaying = false;
            return true;
        }

        public void SwitchTo(int i, NameOfSE transition = NameOfSE.None)
        {
            // The transition sound plays only on a real change of layer, through the AudioPlayer
            // found by name.
            if (i != index)
            {
                AudioPlayer.Get().PlaySE(transition);
            }
            // The index is not checked; a value past the last layer leaves every layer fading out.
            index = i;
        }

        public void UpdateVolumes(float dt)
        {
            if (!isPlaying)
                return;
            int j = 0;
            foreach (AudioSource source in loopSources)
            {
                if (j == index)
                {
                    fadeIn(source, dt);
                }
                else
                {
                    fadeOut(source, dt);
                }
                j++;
            }
        }

        public string debugInfo()
        {
            // The string starts with ">" when the set is playing, then shows the index and each
            // layer's volume to two decimals.
            string str = isPlaying ? ">" : "\"";

            string res = str + "switcher@" + index + " " + intro.name;
            foreach (AudioSource source in loopSources)
            {
                res += string.Format(" {0:0.00}", source.volume);
            }
            return res + ";";
        }

        bool inBounds()
        {
            return index >= 0 && index < loopSources.Count;
        }

        float introLength()
        {
            if (intro == null)
                return 0.0f;
            else
                return intro.length;
        }

        void fadeIn(AudioSource source, float dt)
        {
            source.volume = towards(source.volume, maxVolume, dt);
        }

        void fadeOut(AudioSource source, float dt)
        {
            source.volume = towards(source.volume, 0f, dt);
        }

        float towards(float current, float target, float dt)
        {
            // Each frame the volume covers a fixed share of the remaining gap. At dt 0.02 and
            // FADE_SPEED 2, a fade from 0 toward 1 gives 0.04, and a fade from 0.92 gives 0.9232,
            // which is within 0.1 of 1 and so snaps to 1.
            float travel = dt * FADE_SPEED * (target - current);
            float proposed = current + travel;
            if (Mathf.Abs(proposed - target) < FADE_CLAMP)
                return target;
            return proposed;
        }

        void applyDuck(AudioSource source)
        {
            float duckTarget = DUCK * maxVolume;
            // This only lowers the volume and never raises a quieter layer.
            if (source.volume > duckTarget)
            {
                source.volume = duckTarget;
            }
        }

        AudioSource currentSource()
        {
            if (!inBounds())
                return null;
            return loopSources[index];
        }

        AudioSource makeSource(GameObject basePlayer, GameObject parent, AudioClip clip)
        {
            AudioSource source = GameObject.Instantiate(basePlayer).GetComponent<AudioSource>();
            source.clip = clip;
            source.gameObject.transform.parent = parent.transform;
            source.gameObject.name = "BGMPlayer(" + clip.name + ")";
            // Layers start silent, and startPlaying or UpdateVolumes raises the selected one.
            source.volume = 0f;
            return source;
        }

        void startPlaying(GameObject basePlayer, GameObject parent)
        {
            // The time is on the DSP clock, and every loop is scheduled for the end of the intro
            // so that all layers start in sync.
            double dueTime = AudioSettings.dspTime + introLength();

            if (intro != null)
            {
                introSource = makeSource(basePlayer, parent, intro);
                // Loop sources are built only inside the intro branch, so a set without an intro
                // creates no sources at all.
                loopSources = loops.ConvertAll((c) => makeSource(basePlayer, parent, c));
                introSource.volume = maxVolume;
                introSource.Play();
            }

            int j = 0;
            foreach (AudioSource source in loopSources)
            {
                // Only the selected layer starts at full volume; the rest stay at the zero that
                // makeSource set.
                if (j == index)
                {
                    source.volume = maxVolume;
                }
                source.loop = true;
                source.PlayScheduled(dueTime);
                j++;
            }
        }

        void stopPlaying()
        {
            if (intro != null)
            {
                introSource.Stop();
                Destroy(introSource.gameObject);
            }

            foreach (AudioSource source in loopSources)
            {
                source.Stop();
                Destroy(source.gameObject);
            }
        }
    };

    public class BGM
    {
        /// <summary>
        /// These static slots are filled in AudioPlayer.Start; PlayBGM compares against these same
        /// instances.
        /// </summary>
        public static BGMLoop Silence;
        public static BGMLoop ZENDENIA;
        public static BGMLoop Level0;
        public static BGMLoop Level1;
        public static BGMLoop Level2;
        public static BGMLoop Level3;
        public static BGMLoop Level4;
    };
};
