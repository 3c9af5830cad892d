/*
 * Plays background music and sound effects from clips that are loaded once and looked up by name.
 * Awake keeps a single persistent instance, wraps each bgm object's AudioSource, builds a pool of
 * effect sources plus one separate single-effect source, and fills the clip dictionary. playBgm
 * switches to the other bgm source and crossBgm fades between the two. playEff hands out pooled
 * sources in ring order, skipping looping ones. The single-effect source is faded or muted with
 * tweens tagged with this object. The stored OptionSound and OptionBgm settings gate playback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public partial class MGSound : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys itself before touching it.
    /// </summary>
    public static MGSound instance;

    // Two bgm sources: playBgm alternates between them (_bgmIdx 0/1) and crossBgm fades one into
    // the other.
    public GameObject[] _bgmObj;
    public GameObject[] _effObj;
    public GameObject _singleEffObj;

    List<AudioSource> _bgmSource;
    /// <summary>
    /// Pooled effect sources, used in ring order by _effIdx; _effMaxNum holds their count.
    /// </summary>
    List<EffectSource> _effSource;
    EffectSource _singleEff;
    Dictionary<string, AudioClip> _audioClipDic;

    /// <summary>
    /// Index of the bgm source currently in use.
    /// </summary>
    int _bgmIdx = 0;
    int _effIdx = 0;
    int _effMaxNum = 0;

    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        _bgmSource = new List<AudioSource>();
        _effSource = new List<EffectSource>();
        _audioClipDic = new Dictionary<string, AudioClip>();

        for (int inx = 0; inx < _bgmObj.Length; inx++)
        {
            _bgmSource.Add(_bgmObj[inx].GetComponent<AudioSource>());
        }

        _effMaxNum = _effObj.Length;
        for (int inx = 0; inx < _effMaxNum; inx++)
        {
            EffectSource source = new EffectSource();
            source.mySource = _effObj[inx].GetComponent<AudioSource>();
            source.myName = string.Empty;
            source.bPlayed = false;
            _effSource.Add(source);
        }

        _singleEff = new EffectSource();
        _singleEff.mySource = _singleEffObj.GetComponent<AudioSource>();
        _singleEff.myName = string.Empty;
        _singleEff.bPlayed = false;

        // Loads every clip under a RealSound folder in Resources, keyed by clip name;
        // Dictionary.Add throws if two clips share a name.
        AudioClip[] arrClip = Resources.LoadAll<AudioClip>("RealSound/");
        for (int ii = 0; ii < arrClip.Length; ii++)
        {
            _audioClipDic.Add(arrClip[ii].name, arrClip[ii]);
        }
        Debug.LogWarning("=== 등록된 모든 사운드 갯수 : " + _audioClipDic.Count);
    }

    void OnEnable()
    {
    }

    public void init()
    {
    }

    /// <summary>
    /// Only the current bgm source is played or paused.
    /// </summary>
    public void BgmActive(bool active)
    {
        Debug.Log("BGM : " + active);
        if (active)
        {
            _bgmSource[_bgmIdx].Play();
        }
        else
        {
            _bgmSource[_bgmIdx].Pause();
        }
    }

    /// <summary>
    /// Muting works through volume alone, so effects keep playing silently; a later playEff sets
    /// its own volume again.
    /// </summary>
    public void EffActive(bool active)
    {
        for (int ii = 0; ii < _effSource.Count; ii++)
        {
            if (!active)
            {
                _effSource[ii].mySource.volume = 0f;
            }
            else
            {
                _effSource[ii].mySource.volume = 1f;
            }
        }

        Debug.Log("EFF : " + active);
        if (!active)
        {
            _singleEff.mySource.volume = 0f;
        }
        else
        {
            _singleEff.mySource.volume = 1f;
        }
    }


    public void playBgm(string bgmName, bool bLoop = true)
    {
        // Switches to the other source before loading it: 0 becomes 1 and 1 becomes 0. The
        // dictionary indexer throws for an unknown name, unlike playEff.
        _bgmIdx++;
        _bgmIdx %= 2;
        _bgmSource[_bgmIdx].volume = 0.5f;
        _bgmSource[_bgmIdx].clip = _audioClipDic[bgmName];
        _bgmSource[_bgmIdx].loop = bLoop;
        // When the stored bgm option is 0, the new source is paused, but the fade below still
        // adjusts its volume.
        if (PlayerPrefEx.getInt(eLocalData.OptionBgm.ToString(), 0) == 0)
        {
            _bgmSource[_bgmIdx].Pause();
        }
        else
        {
            _bgmSource[_bgmIdx].Play();
        }

        StartCoroutine("crossBgm");
    }

    public void stopBgm()
    {
        _bgmSource[_bgmIdx].Stop();
    }

    public EffectSource playEff(string effName, float _volume = 1f, bool loopCheck = false, float playTime = -1f)
    {
        if (PlayerPrefEx.getInt(eLocalData.OptionSound.ToString(), 0) == 0)
        {
            return null;
        }

        EffectSource newSource = null;
        if (!_audioClipDic.ContainsKey(effName))
        {
            return null;
        }

        // A slot holding a looping clip is skipped unless the caller also asks for a loop. The
        // retry moves to the next slot, and the caller gets null even when the retry plays.
        // TrueForAll ends the recursion when every source loops. For example, with 3 sources and
        // slot 1 looping, a call at index 1 plays in slot 2.
        if (_effSource[_effIdx].mySource.loop && !loopCheck)
        {
            if (_effSource.TrueForAll(s => s.mySource.loop))
            {
                return null;
            }
            _effIdx++;
            if (_effIdx >= _effMaxNum)
            {
                _effIdx = 0;
            }
            playEff(effName, _volume, loopCheck, playTime);
            return null;
        }

        // loopCheck both makes this clip loop and lets it overwrite a slot that is already
        // looping.
        _effSource[_effIdx].myName = effName;
        _effSource[_effIdx].mySource.clip = _audioClipDic[effName];
        _effSource[_effIdx].mySource.loop = loopCheck;
        _effSource[_effIdx].mySource.volume = _volume;
        _effSource[_effIdx].mySource.Play();
        _effSource[_effIdx].bPlayed = true;

        newSource = _effSource[_effIdx];
        // A positive play time stops this effect (a loop, mostly) once that many seconds pass.
        if (playTime > 0f)
        {
            StartCoroutine(StopEffAfter(newSource, effName, playTime));
        }

        // Advances the ring; with 4 sources, slot 3 wraps to 0.
        _effIdx++;
        if (_effIdx >= _effMaxNum)
        {
            _effIdx = 0;
        }

        return newSource;
    }

    IEnumerator StopEffAfter(EffectSource source, string effName, float playTime)
    {
        yield return new WaitForSeconds(playTime);
        // The source may have been handed to another effect meanwhile. Once stopped it is no
        // longer a running loop, so the next effects may use it again.
        if (source.myName == effName)
        {
            source.mySource.Stop();
            source.mySource.loop = false;
        }
    }

    public void PlaySingleEff(string effName, float volume = 1f, bool _loop = false)
    {
        if (PlayerPrefEx.getInt(eLocalData.OptionSound.ToString(), 0) == 0)
        {
            return;
        }

        // Stops any fade-out tagged with this object, so it does not keep lowering the volume of
        // the new sound.
        DOTween.Kill(this);

        _singleEff.myName = effName;
        _singleEff.mySource.clip = _audioClipDic[effName];
        _singleEff.mySource.loop = _loop;
        _singleEff.mySource.volume = volume;
        _singleEff.mySource.Play();
        _singleEff.bPlayed = true;
    }

    /// <summary>
    /// Tweens the single source's volume to 0 over 0.5 s; SetId(this) lets the other single-effect
    /// methods kill it.
    /// </summary>
    public void FadeOutSingleEff()
    {
        DOTween.Kill(this);

        DOTween.To(() => {
            return _singleEff.mySource.volume;
        },
                    (x) => _singleEff.mySource.volume = x, 0, 0.5f).SetId(this);
    }

    public void PauseSingleEff()
    {
        DOTween.Kill(this);

        // Mutes instead of pausing, so the clip keeps running silently.
        _singleEff.mySource.volume = 0;
    }

    /// <summary>
    /// Over about one second of frames, the new source rises from 0 to 1 while the previous one
    /// drops from 0.5 to 0. Halfway, the new source is at 0.5 and the old one at 0.25. The previous
    /// index wraps from -1 to 1, and a source that never had a clip is left alone.
    /// </summary>
    IEnumerator crossBgm()
    {
        float newVolumn = 0;
        int prevIdx = _bgmIdx - 1;
        if (prevIdx < 0)
        {
            prevIdx = 1;
        }
        while (newVolumn < 1f)
        {
            newVolumn += Time.deltaTime;
            newVolumn = Mathf.Clamp(newVolumn, 0f, 1f);
            if (_bgmSource[prevIdx].clip != null)
            {
                _bgmSource[prevIdx].volume = (1f - newVolumn) / 2f;
            }
            _bgmSource[_bgmIdx].volume = newVolumn;
            yield return null;
        }
    }

    public void DestroyMe()
    {
        DestroyImmediate(gameObject, true);
    }
}
