/*
 * Plays background music, sound effects, looping sound effects and voices from one persistent
 * object that owns a fixed set of AudioSources. Awake creates the sources and empty clip
 * dictionaries, and Loading then fills the dictionaries from Resources folders, keyed by clip file
 * name. Callers pass logical names that bgmList and seList turn into file names before the
 * dictionaries are searched, while voices are looked up by file name directly. A BGM change is
 * queued in _nextBGMName and carried out by Update, which fades the current track, starts the
 * queued one and otherwise re-applies the stored BGM volume every frame. Volumes persist through
 * PlayerPrefs, and SE and voice volumes are reread from there each time a sound starts.
 */
using UnityEngine;
using System;
using UniRx;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// サウンドマネージャ
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    #region カスタマイズ変数

    /// <summary>
    /// Upper bound on how many SE sources may play the same clip at once; PlaySECoroutine skips a
    /// request once this many copies are already sounding.
    /// </summary>
    private const int MaxDupliateSESize = 6;

    private const int MaxDupliateVoiceSize = 3;

    #endregion

    #region 非カスタマイズ変数

    // 音声ボリュームを格納するキー
    private const string KeyBGM = "SoundVolume_BGM";
    /// <summary>
    /// PlayerPrefs keys are matched exactly and case-sensitively, so changing any of these strings
    /// makes previously saved volumes unreachable and the defaults below apply again.
    /// </summary>
    private const string KeySE = "SoundVolume_SE";
    private const string KeyVoice = "soundVolume_VOICE";

    // 初期時の音量
    private const float DefaultBGMVolume = 0.5f;
    /// <summary>
    /// Fallbacks returned by PlayerPrefs.GetFloat whenever no value has been saved under the
    /// matching key.
    /// </summary>
    private const float DefaultSEVolume = 0.8f;
    private const float DefaultVoiceVolume = 0.8f;

    // AudioClipが入っているフォルダパス
    private const string BGM_PATH = "Audio/BGM";
    /// <summary>
    /// Paths are relative to a Resources folder and are read by DefaultLoading; PlayStageBGM loads
    /// from its own "Audio/STAGE/" path instead.
    /// </summary>
    private const string SE_PATH = "Audio/SE";
    private const string VOICE_PATH = "Audio/VOICE";

    /// <summary>
    /// BGMのフェードスピードがやや速いレート
    /// </summary>
    public const float BGM_FADE_SPEED_RATE_HIGH = 0.9f;

    /// <summary>
    /// BGMのフェードスピードがやや遅いレート
    /// </summary>
    public const float BGM_FADE_SPEED_RATE_LOW = 0.3f;

    // BGMフェードスピード
    private float _bgmFadeSpeedRate = BGM_FADE_SPEED_RATE_HIGH;

    /// <summary>
    /// 次のBGMの名前
    /// </summary>
    private string _nextBGMName = null;

    /// <summary>
    /// 次のSE名
    /// </summary>
    private string _nextSEName = null;

    /// <summary>
    /// フェードアウトを始める
    /// </summary>
    private bool _isFadeOut = false;

    /// <summary>
    /// BGM用AudioSource
    /// </summary>
    private AudioSource _bgmSource = null;

    /// <summary>
    /// SE用AudioSource
    /// </summary>
    private List<AudioSource> _seSourceList = null;

    /// <summary>
    /// Voice用AudioSource
    /// </summary>
    private List<AudioSource> _voiceSourceList = null;

    /// <summary>
    /// Second AudioSource created in Awake, set to loop; it is used by PlayLoopSE, StopLoopSE() and
    /// the VolumeSE setter, not by the regular SE pool.
    /// </summary>
    private AudioSource _loopSeSource = null;

    // SEで使うAudioSourceの数
    private const int SE_SOURCE_NUM = 10;
    /// <summary>
    /// Number of voice sources added after the main pool is built; DelayPlayVoice always plays on
    /// the first of them, so with one source a new voice replaces the current one.
    /// </summary>
    private const int VoiceSourceNumber = 1;

    /// <summary>
    /// BGMのAudioClip辞書
    /// </summary>
    // key:ファイル名 value:AudioClip実体
    private Dictionary<string, AudioClip> _bgmDic = null;

    /// <summary>
    /// SEのAudioClip辞書
    /// </summary>
    // key:ファイル名 value:AudioClip実体
    private Dictionary<string, AudioClip> _seDic = null;

    /// <summary>
    /// VOICEのAudioClip辞書
    /// </summary>
    // key:ファイル名 value:AudioClip実体
    private Dictionary<string, AudioClip> _voiceDic = null;

    /// <summary>
    /// LoopSEのAudioClip辞書
    /// </summary>
    private Dictionary<string, AudioClip> _loopSeDic = null;

    /// <summary>
    /// Maps a logical BGM name to a clip file name in the BGM folder. Several names share a file,
    /// and PlayBGM compares file names, so switching from "Main" to "Home" (both bgm_out_002) keeps
    /// the track playing with no fade.
    /// </summary>
    public Dictionary<string, string> bgmList = new Dictionary<string, string>()
    {
        {"Main", "bgm_out_002"},
        {"IPL", "bgm_out_001"},
        {"Title", "bgm_out_001"},
        {"Home", "bgm_out_002"},
        {"Menu", "bgm_out_002"},
        {"Shop", "bgm_out_003"},
        {"GachaTop", "bgm_out_004"},
        {"Gacha", "bgm_out_005"},
        {"Play", "bgm_out_006"},
        {"Result", "bgm_out_007"},
        {"StageSearch", "bgm_out_007"},
        {"Prepare", "bgm_out_006"},
        {"Edit", "bgm_in_001"},
        {"CommonStage", "bgm_in_002"},
        {"Stage1", "bgm_in_002"},
        {"Stage2", "bgm_in_002"},
        {"Stage3", "bgm_in_002"},
        {"Stage4", "bgm_in_002"},
        {"Stage5", "bgm_in_002"},
        {"Stage6", "bgm_in_002"},
        {"Stage7", "bgm_in_002"},
        {"Stage8", "bgm_in_002"},
        {"Stage9", "bgm_in_002"},
        {"Stage10", "bgm_in_002"},
        {"Boss", "boss"},
        {"ED", "ending"}
    };

    /// <summary>
    /// Maps a logical SE name to the clip file name searched in _seDic; playing, counting and
    /// stopping SE all go through this map. A new sound needs an entry here and a clip of that
    /// exact name in the SE folder, including entries such as "Gacha" whose file name looks like a
    /// BGM file.
    /// </summary>
    public Dictionary<string, string> seList = new Dictionary<string, string>()
    {
        {"Close", "se_common_006"},
        {"EnemyJump", "se_enemy003_01"},
        {"EnemyAttack001", "se_enemy009_01"},
        {"EnemyAttack002", "se_enemy011_01"},
        {"EnemyAttack003", "se_enemy012_01"},
        {"EnemyAttack003_2", "se_enemy012_02"},
        {"EnemySleeping001", "se_enemy013_01"},
        {"EnemyAwake001", "se_enemy002_01"},
        {"EnemyAttack004", "se_enemy016_01"},
        {"EnemyAttack005", "se_enemy017_01"},
        {"EnemyAttack006", "se_enemy019_01"},
        {"EnemyAttack007", "se_enemy013_01"},
        {"EnemyBomb", "se_enemy023_01"},
        {"EnemyBomb_2", "se_enemy023_02"},
        {"EnemyAttack009", "se_enemy024_01"},
        {"EnemyAttack010", "se_enemy025_01"},
        {"EnemyAttack011", "se_enemy026_01"},
        {"EnemyAttack012", "se_enemy014_01"},
        {"EnemyAttack013", "se_enemy034_01"},
        {"EnemyAttack013_2", "se_enemy034_02"},
        {"EnemyAttack013_3", "se_enemy034_03"},
        {"EnemyAttack014", "se_enemy035_01"},
        {"EnemyAttack014_2", "se_enemy035_02"},
        {"EnemyAttack014_3", "se_enemy035_03"},
        {"EnemyAttack021", "se_enemy021_01"},
        {"EnemyMove001", "se_enemy016_01"},
        {"EnemyMove002", "se_enemy020_01"},
        {"EnemyChange", "se_enemy022_01"},
        {"EnemyWorp", "se_enemy024_01"},
        {"EnemyLaser", "se_enemy024_02"},
        {"EnemyDive", "se_enemy025_01"},
        {"EnemyFireDrop", "se_enemy033_01"},
        {"Bousou", "se_enemy035_01"},
        {"Gimmick001", "se_gim001_01"},
        {"Gimmick002", "se_gim001_01"},
        {"Gimmick022", "se_gim022_01"},
        {"Gimmick033", "se_gim033_01"},
        {"Gimmick036", "se_gim036_01"},
        {"Gimmick037", "se_gim037_01"},
        {"Gimmick039", "se_gim039_01"},
        {"Gimmick040", "se_gim040_01"},
        {"Gimmick041", "se_gim041_01"},
        {"Gimmick049", "se_gim049_01"},
        {"Gimmick055", "se_gim065_01"},
        {"Gimmick063", "se_gim073_01"},
        {"Gimmick071", "se_gim071_01"},
        {"Gimmick071_2", "se_gim071_02"},
        {"Gimmick072", "se_gim082_01"},
        {"Gimmick081", "se_gim081_01"},
        {"Gimmick081_2", "se_gim081_02"},
        {"Gimmick084", "se_gim094_01"},
        {"Gimmick096", "se_gim106_01"},
        {"PlayerDamage", "se_player_002"},
        {"PlayerFailed", "Jingle_in_001"},
        {"PlayerJump", "se_player_004"},
        {"PlayerChange", "se_player_005"},
        {"PlayerAttack", "se_player_006"},
        {"PlayerStamp", "se_player_007"},
        {"PlaceItem", "se_edit_001"},
        {"SelectItem", "se_edit_002"},
        {"DeleteItem", "se_edit_003"},
        {"ResetEdit", "se_edit_004"},
        {"ButtonPositive", "se_edit_001"},
        {"ButtonNegative", "se_common_003"},
        {"Error", "se_common_004"},
        {"Popup", "se_common_005"},
        {"CloseWindow", "se_common_006"},
        {"Voice", "se_orna015_01"},
        {"Jingle", "se_gim100_01"},
        {"Goal", "Jingle_in_002"},
        {"Gacha", "bgm_out_005"},
        {"GachaResult", "se_lottery_004"},
        {"Sort", "se_sort_001"},
        {"Purchase", "se_shop_purchase_002"},
        {"StageCopy", "se_edit_002"},
        {"StageDelete", "se_edit_004"},
        {"StageAdd", "se_stargecontroll_004"},
        {"WorldClear002", "se_clearresult_002"},
        {"WorldClear003", "se_clearresult_003"},
        {"WorldClear004", "se_clearresult_004"},
        {"WorldClear005", "se_clearresult_004"},
        {"WorldClear006", "se_clearresult_004"},
        {"WorldClear007", "se_clearresult_007"},
        {"WorldClear008", "se_orna032_01"},
        {"WorldClear009", "se_orna041_01"},
        {"WorldClear010", "se_clearresult_010"},
        {"DecoSign", "se_orna005_01"},
        {"DecoThreeKaburins", "se_orna015_01"},
        {"DecoOkerin", "se_orna016_01"},
        {"DecoOkerinWave", "water_fall"},
        {"DecoOperin", "se_orna017_01"},
        {"DecoRockrin", "se_enemy011_01"},
        {"DecoSwordFight", "se_orna019_01"},
        {"DecoTyranorin", "se_orna020_01"},
        {"DecoHikikomorin", "se_orna022_01"},
        {"DecoWarprin", "se_orna023_01"},
        {"DecoHanabirin", "se_orna024_01"},
        {"DecoHeart", "se_orna025"},
        {"DecoStar", "se_orna025"},
        {"DecoFlowers", "se_orna025"},
        {"DecoLamp", "se_orna028"},
        {"DecoWhirlwind", "se_orna029"},
        {"DecoCorrect", "se_orna028"},
        {"DecoIncorrect", "se_orna031"},
        {"DecoHandclap", "se_orna032"},
        {"DecoCracker", "se_orna033"},
        {"DecoFirework", "se_orna034"},
        {"DecoGreatFirework", "se_orna034"},
        {"DecoDisco", "se_orna037"},
        {"DecoNoteC", "se_orna041"},
        {"DecoNoteD", "se_orna042"},
        {"DecoNoteE", "se_orna043"},
        {"DecoNoteF", "se_orna044"},
        {"DecoNoteG", "se_orna045"},
        {"DecoNoteA", "se_orna046"},
        {"DecoNoteB", "se_orna047"},
        {"DecoNoteC8va", "se_orna048"},
        {"DecoKaburinVoiceA", "se_orna049"},
        {"DecoKaburinVoiceB", "se_orna050"},
        {"DecoAkurin", "se_swipe"},
    };

    #endregion

    #region 初期化関連メソッド

    /// <summary>
    /// The base call runs first, then DontDestroyOnLoad keeps this object and its sources alive
    /// across scene loads so the current BGM keeps playing.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);

        // The manager carries its own listener so the sources on this object are heard.
        AudioListener listener = gameObject.AddComponent<AudioListener>();

        // AudioSourceを設定する
        for (int i = 0; i < 12; ++i)
        {
            // Twelve sources are created here: index 0 becomes BGM, index 1 the loop SE source,
            // and the rest form the SE pool.
            gameObject.AddComponent<AudioSource>();
        }

        // GetComponents returns every AudioSource on the object in order, including any that
        // existed before Awake, so the pool size is twelve minus two only when none pre-existed.
        AudioSource[] audios = GetComponents<AudioSource>();

        _seSourceList = new List<AudioSource>();
        _voiceSourceList = new List<AudioSource>();

        for (int i = 0; i < audios.Length; i++)
        {
            // 再生直後の音声無効
            audios[i].playOnAwake = false;

            if (i == 0)
            {
                audios[i].loop = true;
                _bgmSource = audios[i];

                // BGM starts at one third of the stored volume; outside a fade, Update overwrites
                // this value on the next frame.
                _bgmSource.volume = PlayerPrefs.GetFloat(KeyBGM, DefaultBGMVolume) / 3;
            }
            else if (i == 1) // ループ系のSEは別で管理する
            {
                audios[i].loop = true;
                _loopSeSource = audios[i];
                _loopSeSource.volume = PlayerPrefs.GetFloat(KeySE, DefaultSEVolume);
            }
            else
            {
                // Sources from index 2 up form the pool that PlaySECoroutine searches for an idle
                // source.
                _seSourceList.Add(audios[i]);

                audios[i].volume = PlayerPrefs.GetFloat(KeySE, DefaultSEVolume);
            }
        }

        // Voice sources are added after GetComponents, so they are not in audios, and the loop
        // above sets neither playOnAwake nor loop on them.
        for (int i = 0; i < VoiceSourceNumber; i++)
        {
            AudioSource voice = gameObject.AddComponent<AudioSource>();
            _voiceSourceList.Add(voice);
            voice.volume = PlayerPrefs.GetFloat(KeyVoice, DefaultVoiceVolume);
        }

        // The dictionaries start empty, so every Play call finds no clip and returns until Loading
        // has run.
        _bgmDic = new Dictionary<string, AudioClip>();
        _seDic = new Dictionary<string, AudioClip>();
        _voiceDic = new Dictionary<string, AudioClip>();
        _loopSeDic = new Dictionary<string, AudioClip>();
    }

    #endregion

    #region Loading系

    // ロード済みかどうかのフラグ
    private bool isFullLoading = false;

    /// <summary>
    /// Loads every asset under each folder and registers it under its clip name, so later
    /// comparisons of source.clip.name against these keys line up. The indexer overwrites an
    /// earlier entry of the same name instead of throwing.
    /// </summary>
    private void DefaultLoading()
    {
        // Resources以下にあるAudioClipを読み込んでくる
        object[] bgmClips = Resources.LoadAll(BGM_PATH);
        // The foreach casts each loaded object to AudioClip, so a folder holding any other asset
        // type throws InvalidCastException here.
        foreach (AudioClip bgm in bgmClips)
        {
            // ファイル名をKey値にして登録
            _bgmDic[bgm.name] = bgm;
        }

        object[] seClips = Resources.LoadAll(SE_PATH);
        foreach (AudioClip se in seClips)
        {
            // ファイル名をKey値にして登録
            _seDic[se.name] = se;
        }

        object[] voiceClips = Resources.LoadAll(VOICE_PATH);
        foreach (AudioClip voice in voiceClips)
        {
            // ファイル名をKey値にして登録
            _voiceDic[voice.name] = voice;
        }
    }

    /// <summary>
    /// With isFull, loading happens once per run: the flag is set before loading and later calls
    /// just run Completion. Without isFull, the folders are reloaded on every call and Completion
    /// runs before this method returns.
    /// </summary>
    public static void Loading(bool isFull = true, Utilities.Jallerio.VoidDelegate Completion = null)
    {
        if (isFull)
        {
            // すでにロードしていたら終了
            if (!SingletonMonoBehaviour<SoundManager>.instance.isFullLoading)
            {
                SingletonMonoBehaviour<SoundManager>.instance.isFullLoading = true;
                SingletonMonoBehaviour<SoundManager>.instance.DefaultLoading();

                // DefaultLoading has already finished synchronously; the coroutine only delays
                // Completion by one frame.
                SingletonMonoBehaviour<SoundManager>.instance.StartCoroutine(SingletonMonoBehaviour<SoundManager>.instance.LaodingSound(() =>
                {
                    if (Completion != null)
                    {
                        Completion.Invoke();
                    }
                }));
            }
            else
            {
                if (Completion != null)
                {
                    Completion.Invoke();
                }
            }
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.instance.DefaultLoading();

            if (Completion != null)
            {
                Completion.Invoke();
            }
        }
    }

    /// <summary>
    /// 音声のロードを行う（スタート時に呼ばれる）
    /// </summary>
    private IEnumerator LaodingSound(Utilities.Jallerio.VoidDelegate Completion = null)
    {
        // Yields a single frame, then invokes Completion; no loading happens in this coroutine.
        yield return null;

        if (Completion != null)
        {
            Completion.Invoke();
        }
    }

    #endregion

    #region SE関連のメソッド

    /// <summary>
    /// 指定のSEを鳴らす
    /// </summary>
    /// <param name="seName">鳴らしたいSEのファイル名</param>
    public static void PlaySE(string seName, float volume = 1f, float delay = 0f, bool isLoop = false)
    {
        // Fire-and-forget form: the subscription is started and its disposable discarded, so the
        // sound cannot be cancelled through this call.
        PlaySEAsync(seName, volume, delay, isLoop).Subscribe();
    }

    /// <summary>
    /// SENameからSEを再生する
    /// UniRxの場合はこちらを使用してください
    /// </summary>
    public static IObservable<Unit> PlaySEAsync(string seName, float volume = 1f, float delay = 0f, bool loop = false)
    {
        // The returned observable is cold: nothing plays until it is subscribed, and each
        // subscription plays the sound again and completes once one clip length has elapsed.
        return new PlaySEObservable(Instance, seName, volume, delay, loop);
    }

    /// <summary>
    /// Holds the request arguments and resolves the sound only at subscription time, so a clip
    /// loaded between creation and Subscribe is still found.
    /// </summary>
    private class PlaySEObservable : IObservable<Unit>
    {
        private readonly SoundManager soundManager;
        private readonly string seName;
        private readonly float volume;
        private readonly float delay;
        private readonly bool loop;

        public PlaySEObservable(SoundManager soundManager, string seName, float volume, float delay, bool loop)
        {
            this.soundManager = soundManager;
            this.seName = seName;
            this.volume = volume;
            this.delay = delay;
            this.loop = loop;
        }

        /// <summary>
        /// Each lookup failure completes the observer at once with an empty disposable, so
        /// subscribers see completion whether or not anything played.
        /// </summary>
        public System.IDisposable Subscribe(IObserver<Unit> observer)
        {
            if (soundManager == null)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }

            if (!soundManager.seList.ContainsKey(seName))
            {
                Debug.Log(seName + "という名前のSEがありません");
                observer.OnCompleted();
                return Disposable.Empty;
            }

            // Translates the logical name to a file name, e.g. "Close" becomes "se_common_006",
            // which is then the key searched in _seDic.
            string seKey = soundManager.seList[seName];

            if (soundManager != null && soundManager._seDic != null)
            {
                if (!soundManager._seDic.ContainsKey(seKey))
                {
                    Debug.Log(seKey + "という名前のSEがありません");
                    observer.OnCompleted();
                    return Disposable.Empty;
                }

                // FromCoroutine completes the observer when PlaySECoroutine ends, which is after
                // the optional delay and one clip length.
                return Observable.FromCoroutine(() => PlaySECoroutine(seKey, delay))
                    .Subscribe(observer);
            }
            else
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }
        }


        /// <summary>
        /// A zero delay skips the wait, so the source search starts in the first coroutine step.
        /// </summary>
        private IEnumerator PlaySECoroutine(string seKey, float delay)
        {
            if (delay != 0)
            {
                yield return new WaitForSeconds(delay);
            }

            // Counts pool sources currently playing this clip, e.g. with six copies of
            // "se_common_006" sounding, playCount is 6, the limit check fails and nothing new
            // starts.
            int playCount = 0;
            var clipName =  soundManager._seDic[seKey].name;
            foreach (AudioSource source in soundManager._seSourceList)
            {
                if (source.isPlaying)
                {
                    if(source.clip.name == clipName)
                    {
                        playCount++;
                    }
                }
            }

            if (playCount < MaxDupliateSESize)
            {
                AudioClip clip = null;
                // Takes the first idle source; if every pool source is busy, clip stays null,
                // nothing plays and the coroutine ends without waiting.
                foreach (AudioSource source in soundManager._seSourceList)
                {
                    if (!source.isPlaying)
                    {
                        clip = soundManager._seDic[seKey];
                        source.clip = clip;
                        // Volume comes from the stored SE setting at play time, so a change
                        // through VolumeSE applies to each sound started afterwards.
                        source.volume = PlayerPrefs.GetFloat(KeySE, DefaultSEVolume);
                        source.loop = this.loop;
                        source.Play();
                        break;
                    }
                }

                // 再生時間分待機
                if (clip)
                {
                    // Waits one clip length even when the source loops, so completion fires after
                    // the first pass while the loop keeps sounding.
                    yield return new WaitForSeconds(clip.length);
                }
            }
        }
    }

    /// <summary>
    /// 特定のSEの数をカウントする。
    /// </summary>
    public static int CountedSameSounds(string soundName)
    {
        // Counts pool sources playing the clip that the logical name maps to; an unknown name
        // makes the seList indexer throw KeyNotFoundException.
        int counter = 0;

        string seName = SoundManager.Instance.seList[soundName];

        foreach (AudioSource source in SingletonMonoBehaviour<SoundManager>.instance._seSourceList)
        {
            if (source.isPlaying)
            {
                if (source.clip.name == seName)
                {
                    ++counter;
                }
            }
        }

        return counter;
    }

    /// <summary>
    /// isPlayingがtrueのSEをすべて止める
    /// </summary>
    public static void AllStopSE()
    {
        // Stops only the regular SE pool; the loop SE source and voice sources keep playing.
        foreach (AudioSource source in SoundManager.Instance._seSourceList)
        {
            if (source.isPlaying)
            {
                source.Stop();
            }
        }
    }

    /// <summary>
    /// SEを止める
    /// </summary>
    /// <param name="name"></param>
    public static void StopSE(string name)
    {
        // Stops the first pool source found playing the mapped clip and then breaks, so other
        // copies of the same sound continue; an unknown name throws KeyNotFoundException.
        foreach (AudioSource source in SoundManager.Instance._seSourceList)
        {
            if (source.isPlaying)
            {
                if (source.clip.name == SoundManager.Instance.seList[name])
                {
                    source.Stop();
                    break;
                }
            }
        }
    }
    #endregion

    #region voice関連のメソッド

    /// <summary>
    /// 指定の声を鳴らす
    /// </summary>
    /// <param name="voiceName">鳴らしたい声のファイル名</param>
    public static void PlayVoice(string voiceName, float delay = 0.0f)
    {
        // Voices are looked up by file name with no logical-name map, and a missing name is only
        // logged.
        if (SoundManager.Instance != null && SoundManager.Instance._voiceDic != null)
        {
            if (!SoundManager.Instance._voiceDic.ContainsKey(voiceName))
            {
                Debug.Log(voiceName + "という名前のボイスがありません");
                return;
            }

            // The coroutine runs on the manager, so the voice still starts after a scene change as
            // long as this object lives.
            SoundManager.Instance.StartCoroutine(SoundManager.Instance.DelayPlayVoice(voiceName, delay));
        }
    }

    /// <summary>
    /// 音声が再生中かどうかを返す
    /// (ボイスのみ対応)
    /// </summary>
    public static bool IsPlayingVoice() {

        // Returns the playing state of the first voice source only; with VoiceSourceNumber at 1
        // that is the only source, and with none it returns false.
        foreach (AudioSource source in SingletonMonoBehaviour<SoundManager>.instance._voiceSourceList) {
            
            return source.isPlaying;
        }

        return false;
    }

    /// <summary>
    /// 音声が再生中かどうかを返す
    /// (ボイスのみ対応)
    /// </summary>
    public static bool IsPlayingVoice(string name) {

        // Matches the last clip assigned to a voice source, which stays set after playback ends,
        // so a finished or stopped voice with that name gives false.
        foreach (AudioSource source in SingletonMonoBehaviour<SoundManager>.instance._voiceSourceList) {
            if (source.clip != null && source.clip.name == name) {
                return source.isPlaying;
            }
        }

        return false;
    }
    
    /// <summary>
    /// After the delay, the clip is assigned to the first voice source and played, cutting off
    /// whatever that source was playing.
    /// </summary>
    private IEnumerator DelayPlayVoice(string nextName, float delay)
    {
        yield return new WaitForSeconds(delay);

        int playCount = 0;
        var clipName = _voiceDic[nextName].name;
        foreach (AudioSource source in _voiceSourceList)
        {
            if (source.isPlaying)
            {
                if(source.clip.name == clipName)
                {
                    playCount++;
                }
            }
        }

            // The break after the first iteration means only the first voice source is ever used.
            foreach (AudioSource source in _voiceSourceList)
            {
                source.clip = _voiceDic[nextName];
                source.volume = PlayerPrefs.GetFloat(KeyVoice, DefaultVoiceVolume);
                source.Play();
                break;
            }

        yield return null;
    }
    /// <summary>
    /// isPlayingがtrueのVoiceをすべて止める
    /// </summary>
    public static void AllStopVoice()
    {
        // Stops every voice source that is playing; SE and BGM are unaffected.
        foreach (AudioSource source in SoundManager.Instance._voiceSourceList)
        {
            if (source.isPlaying)
            {
                source.Stop();
            }
        }
    }

    #endregion

    #region LoopSE関連のメソッド

    /// <summary>
    /// LoopSEを再生する
    /// </summary>
    /// <param name="loopSEName">LoopSEのファイル名</param>
    public static void PlayLoopSE(string loopSEName)
    {
        // The loop SE is looked up in _loopSeDic by file name, with no logical-name map; a missing
        // name is only logged.
        if (!SoundManager.Instance._loopSeDic.ContainsKey(loopSEName))
        {
            Debug.Log(loopSEName + "という名前のLoopSEがありません");
            return;
        }

        // collect時の特別仕様
        SoundManager.Instance._loopSeSource.pitch = "se_syukei" == loopSEName ? 3 : 1;

        // Pitch is set before this check, so it changes even when the same loop is already
        // playing. An idle source is given the clip and the stored SE volume; the same clip
        // already playing is left untouched.
        if (!SoundManager.Instance._loopSeSource.isPlaying)
        {
            SoundManager.Instance._loopSeSource.clip = SoundManager.Instance._loopSeDic[loopSEName];
            SoundManager.Instance._loopSeSource.volume = PlayerPrefs.GetFloat(KeySE, DefaultSEVolume);
            SoundManager.Instance._loopSeSource.Play();
        }
        else if(SoundManager.Instance._loopSeSource.clip.name != loopSEName)
        {
            // 別のLoopSEがかかっていると上書きする
            SoundManager.Instance._loopSeSource.clip = SoundManager.Instance._loopSeDic[loopSEName];
            // A different loop replaces the current one immediately with no fade, keeping the
            // source's current volume.
            SoundManager.Instance._loopSeSource.Play();
        }
    }

    /// <summary>
    /// LoopSEを止める
    /// </summary>
    public static void StopLoopSE()
    {
         // Stops only the dedicated loop SE source.
         if(SoundManager.Instance._loopSeSource != null)
        {
            SoundManager.Instance._loopSeSource.Stop();
        }
    }

    /// <summary>
    /// LoopSEを止める
    /// </summary>
    public static void StopLoopSE(string seName)
    {
        // Unlike the parameterless overload, this searches the regular SE pool, so it stops a
        // sound started through PlaySE with loop set; it stops the first matching source, and an
        // unknown name throws KeyNotFoundException.
        string name = SoundManager.Instance.seList[seName];

        foreach (AudioSource source in SingletonMonoBehaviour<SoundManager>.instance._seSourceList)
        {
            if (source.isPlaying)
            {
                if (source.clip.name == name)
                {
                    source.Stop();
                    break;
                }
            }
        }
    }

    #endregion

    #region BGM関連のメソッド

    /// <summary>
    /// 指定のBGMを鳴らす
    /// *今かかっているのと違うBGMにすればフェードアウトで上に被せて鳴らせる
    /// </summary>
    /// <param name="bgmName">鳴らしたいBGMのキー</param>
    /// <param name="fadeSpeedRate">フェードスピード、大きくするほど速くフェードアウト</param>
    public static void PlayBGM(string bgmName, float fadeSpeedRate = SoundManager.BGM_FADE_SPEED_RATE_HIGH)
    {
        // The name goes through two lookups, bgmList then _bgmDic, and a miss in either is logged
        // and ignored.
        if (!SoundManager.Instance.bgmList.ContainsKey(bgmName))
        {
            Debug.Log(bgmName + "という名前のBGMがありません");
            return;
        }

        string key = SoundManager.Instance.bgmList[bgmName];

        if (SoundManager.Instance._bgmDic != null)
        {
            if (!SoundManager.Instance._bgmDic.ContainsKey(key))
            {
                Debug.Log(key + "という名前のBGMがありません");
                return;
            }

            // 鳴ってなかったらそのまま鳴らす
            if (!SoundManager.Instance._bgmSource.isPlaying)
            {
                // An idle source starts the new track at once; the queued name is cleared so a
                // later fade does not restart anything.
                SoundManager.Instance._nextBGMName = string.Empty;
                SoundManager.Instance._bgmSource.clip = SoundManager.Instance._bgmDic[key];
                SoundManager.Instance._bgmSource.Play();
            }
            else if (SoundManager.Instance._bgmSource.clip.name != key) // 違う曲だったらフェードアウト
            {
                // The logical name, not the file name, is queued because Update passes it back
                // into PlayBGM, which maps it again; by then the source is stopped and the idle
                // branch plays it.
                SoundManager.Instance._nextBGMName = bgmName;

                // Only a playing track with a different file name is faded out; the same file
                // already playing is left alone.
                SoundManager.FadeOutBGM(fadeSpeedRate);
            }

            // Reached in every path past the lookups, including while a fade is pending, so any
            // tempo set by ChangeTempo is cleared.
            SoundManager.Instance._bgmSource.pitch = 1.0f;
        }
    }

    /// <summary>
    /// ステージごとのBGMを鳴らす
    /// </summary>
    /// <param name="bgmName">鳴らしたいBGMのキー</param>
    /// <param name="fadeSpeedRate">フェードスピード、大きくするほど速くフェードアウト</param>
    public static  void PlayStageBGM(string bgmName, float fadeSpeedRate = SoundManager.BGM_FADE_SPEED_RATE_HIGH)
    {
        // Starts a stage track at once with no fade and no _bgmDic lookup, loading the clip from
        // "Audio/STAGE/" on each call. An unknown name makes the bgmList indexer throw
        // KeyNotFoundException.
        string path = SoundManager.Instance.bgmList[bgmName];

        SoundManager.Instance._nextBGMName = string.Empty;
        // The queued name is cleared above, so a fade already in progress will not start another
        // track when it reaches silence.
        SoundManager.Instance._bgmSource.clip = Resources.Load<AudioClip>("Audio/STAGE/"+ path);
        SoundManager.Instance._bgmSource.Play();

        SoundManager.Instance._bgmSource.pitch = 1.0f;
        return;
    }

    /// <summary>
    /// BGMを止める
    /// </summary>
    public static void StopBGM()
    {
        // Stops immediately and leaves _nextBGMName set; with the fade flag cleared, Update never
        // plays that queued name.
        SoundManager.Instance._bgmSource.Stop();
        // A fade still running would otherwise stop the next track once it reaches silence.
        SoundManager.Instance._isFadeOut = false;
    }

    /// <summary>
    /// BGMをフェードアウトする
    /// </summary>
    /// <param name="fadeSpeedRate">フェードスピード、大きくするほど速くフェードアウト</param>
    public static void FadeOutBGM(float fadeSpeedRate = SoundManager.BGM_FADE_SPEED_RATE_LOW)
    {
        // Only sets state; Update lowers the volume frame by frame. Calling this during a fade
        // just changes its speed, and the default here is the slower rate, while PlayBGM passes
        // the faster one.
        SingletonMonoBehaviour<SoundManager>.Instance._bgmFadeSpeedRate = fadeSpeedRate;
        SingletonMonoBehaviour<SoundManager>.Instance._isFadeOut = true;
    }

    /// <summary>
    /// 毎フレーム呼ばれる
    ///（ボリューム関連の調整を行う）
    /// </summary>
    void Update()
    {
        // The volume drops by deltaTime times the rate each frame, e.g. from 0.5 at rate 0.9
        // silence comes after about 0.56 seconds, and at rate 0.3 after about 1.67 seconds.
        if (this._isFadeOut)
        {
            _bgmSource.volume -= (Time.deltaTime * _bgmFadeSpeedRate);

            if (_bgmSource.volume <= 0)
            {
                _bgmSource.Stop();

                // 3分割しているので戻すときはvolumeを3で割る
                _bgmSource.volume = PlayerPrefs.GetFloat(KeyBGM, DefaultBGMVolume) / 3;

                // The flag is cleared before the queued track is requested, so PlayBGM finds a
                // stopped source and plays the new clip directly instead of fading again.
                _isFadeOut = false;

                if(!string.IsNullOrEmpty(_nextBGMName))
                {
                    PlayBGM(_nextBGMName, BGM_FADE_SPEED_RATE_HIGH);
                }
            }
        }
        else
        {
            // Outside a fade the BGM volume is rewritten every frame: one third of the stored
            // value in the "Book" and "MyPage" scenes while a voice is playing, the full stored
            // value otherwise. Any other write to _bgmSource.volume outside a fade therefore lasts
            // only until the next frame.
            if((Application.loadedLevelName == "Book" || Application.loadedLevelName == "MyPage") &&
                IsPlayingVoice())
            {
                // 3分割しているので戻すときはvolumeを3で割る
                _bgmSource.volume = PlayerPrefs.GetFloat(KeyBGM, DefaultBGMVolume) / 3;
            }
            else
            {
                _bgmSource.volume = PlayerPrefs.GetFloat(KeyBGM, DefaultBGMVolume);
            }
        }
    }

    /// <summary>
    /// BGMのテンポを変える
    /// </summary>
    /// <param name="ChangeTempo">5つまでは用意している（1や1.3は変えないようにしましょう）</param>
    public void ChangeTempo(float ChangeTempo) {

        // AudioSource pitch changes speed and pitch together; PlayBGM and PlayStageBGM reset it to
        // 1. This is an instance method, so call it through the singleton instance.
        _bgmSource.pitch = ChangeTempo;

        return;
    }

    #endregion

    #region プロパティ

    /// <summary>
    /// BGMボリューム
    /// </summary>
    public static float VolumeBGM
    {
        // BGMのget・set
        get { return PlayerPrefs.GetFloat(KeyBGM, DefaultBGMVolume); }
        // The getter reads the saved value, not the live source volume. The setter writes a third
        // of the value to the source and saves the raw value, which Update then applies at full
        // strength outside the Book and MyPage voice case.
        set
        {
            // 今かかっているBGMのVolumeを調整
            SingletonMonoBehaviour<SoundManager>.Instance._bgmSource.volume = value / 3;

            // 値を端末になんとなく保存する
            PlayerPrefs.SetFloat(KeyBGM, value);
        }
    }

    /// <summary>
    /// SEボリューム
    /// </summary>
    public static float VolumeSE
    {
        // SEのget・set
        get { return PlayerPrefs.GetFloat(KeySE, DefaultSEVolume); }
        // Updates every pool source and the loop SE source at once; sounds started later reread
        // the saved value anyway.
        set
        {
            // 今かかっているSEのVolumeを調整
            foreach (AudioSource source in SingletonMonoBehaviour<SoundManager>.Instance._seSourceList)
            {
                source.volume = value;
            }

            SoundManager.Instance._loopSeSource.volume = value;

            // 値を端末になんとなく保存する
            PlayerPrefs.SetFloat(KeySE, value);
        }
    }
    /// <summary>
    /// Voiceボリューム
    /// </summary>
    public static float VolumeVoice
    {
        // Voiceのget・set
        get { return PlayerPrefs.GetFloat(KeyVoice, DefaultVoiceVolume); }
        // Updates every voice source; DelayPlayVoice also rereads the saved value at each play.
        set
        {
            // 今かかっているVoiceのVolumeを調整
            foreach (AudioSource source in SingletonMonoBehaviour<SoundManager>.Instance._voiceSourceList)
            {
                source.volume = value;
            }

            // 値を端末になんとなく保存する
            PlayerPrefs.SetFloat(KeyVoice, value);
        }
    }

    #endregion
}
