using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Resource registry: the sprites, material and clones set in the inspector, looked up by name or
/// by rank. ResourceLoader is its static front for UI sprites. Simple alerts are made from its
/// UISimpleAlert clone.
/// </summary>
public class MNRes : MonoBehaviour
{
    public static MNRes instance;

    [Header("Sprites by name")]
    // UI sprites (SpriteName). A merged sprite list stores "-" in a name as "_".
    public Sprite[] _uiSprites;
    // Card thumbnails: <eCard>, <eCard>_00.._02 by star, <eCard>_s small.
    public Sprite[] _thumSprites;

    [Header("Sprites by index")]
    // Card rank sprites, indexed by rank - 1.
    public Sprite[] _rateSprites;
    public Sprite[] _rateBgSprites;
    public Sprite[] _rateBgSmallSprites;
    public Sprite[] _rateHeroBgSprites;
    // Indexed by GameUtils.GetPatternType.
    public Sprite[] _ratePatternSprites;
    // Indexed by star - 1.
    public Sprite[] _starSprites;
    // Indexed by (int)eUnitTrait - 1.
    public Sprite[] _traitIcons;
    // Indexed by arena tier.
    public Sprite[] _arenaTierIcons;
    // Arena profile pictures, indexed by profile_img.
    public Sprite[] _TierProfil;
    public Sprite[] _abilitySprites;
    public Sprite[] _mergeLvSprites;

    [Header("Reward")]
    public Sprite _sprRewardGold;
    public Sprite _sprRewardJewel;
    public Sprite _sprRewardEnergy;

    [Header("Others")]
    public Material _grayMaterial;
    public GameObject _hpBarClone;
    public UISimpleAlert _simpleAlertClone;

    private Dictionary<string, Sprite> _uiSpriteDic = new Dictionary<string, Sprite>();
    private Dictionary<string, Sprite> _thumSpriteDic = new Dictionary<string, Sprite>();

    void Awake()
    {
        instance = this;

        AddSprites(_uiSpriteDic, _uiSprites);
        AddSprites(_thumSpriteDic, _thumSprites);
    }

    private void AddSprites(Dictionary<string, Sprite> dic, Sprite[] sprites)
    {
        if (sprites == null)
            return;

        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i] != null)
            {
                dic[sprites[i].name.Replace('-', '_')] = sprites[i];
            }
        }
    }

    /// <summary>
    /// A sprite that is not in the list is loaded from Resources by the same name and kept.
    /// </summary>
    private Sprite GetSprite(Dictionary<string, Sprite> dic, string sprName)
    {
        Sprite spr;
        if (dic.TryGetValue(sprName, out spr))
            return spr;

        spr = Resources.Load<Sprite>(sprName);
        if (spr == null)
        {
            Debug.LogWarning("MNRes : no sprite named " + sprName);
            return null;
        }
        dic[sprName] = spr;
        return spr;
    }

    private Sprite GetSprite(Sprite[] sprites, int index)
    {
        if (sprites == null || index < 0 || index >= sprites.Length)
        {
            Debug.LogWarning("MNRes : no sprite at index " + index);
            return null;
        }
        return sprites[index];
    }

    public Sprite GetUiSprite(string sprName)
    {
        return GetSprite(_uiSpriteDic, sprName);
    }

    public Sprite GetThumSprite(string sprName)
    {
        return GetSprite(_thumSpriteDic, sprName);
    }

    public Sprite GetRateSprite(int rankIndex)
    {
        return GetSprite(_rateSprites, rankIndex);
    }

    public Sprite GetRateBgSprite(int rankIndex)
    {
        return GetSprite(_rateBgSprites, rankIndex);
    }

    public Sprite GetRateBgSmall(int rankIndex)
    {
        return GetSprite(_rateBgSmallSprites, rankIndex);
    }

    public Sprite GetRateHeroBgSprite(int rankIndex)
    {
        return GetSprite(_rateHeroBgSprites, rankIndex);
    }

    public Sprite GetRatePatternSprite(int patternIndex)
    {
        return GetSprite(_ratePatternSprites, patternIndex);
    }

    public Sprite GetStarSprite(int starIndex)
    {
        return GetSprite(_starSprites, starIndex);
    }

    public Sprite GetTraitIcon(int traitIndex)
    {
        return GetSprite(_traitIcons, traitIndex);
    }

    public Sprite GetArenaTierIcon(int tier)
    {
        return GetSprite(_arenaTierIcons, tier);
    }

    /// <summary>
    /// Shows a short message that rises and fades on top of the canvases; sizeX is its width.
    /// </summary>
    public void ShowSimpleAlert(string text, float sizeX = 1180f)
    {
        UISimpleAlert alert = Instantiate(_simpleAlertClone);
        Transform alertTs = alert.transform;
        alertTs.SetParent(Manger.instance.cvsGroupTs);
        alertTs.localScale = new Vector3(1, 1, 1);
        alertTs.SetAsLastSibling();

        alert._destroy = true;
        alert._txtDesc.text = text;
        alert.Init(sizeX);
    }
}
