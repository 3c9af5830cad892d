/*
 * Value struct holding the card, texts, icon index and merge level shown for one skill entry; its
 * constructor sets every field, starting merge level at 1 with null texts.
 */
using UnityEngine;
using UnityEngine.UI;

public struct SkillInfo
{
    public eCard Ecard;
    public string Name;
    public string Description;

    public string DescriptionFormat;
    public string AdditionalDescription;
    public int MergeLv;
    public int IconIdx;
    public bool IsGeneralSkill;
    public bool IsGeneralInfo;

	public SkillInfo(bool isGeneralInfo)
	{
        IsGeneralInfo = isGeneralInfo;
        Ecard = eCard.None;
        Name = null;
        Description = null;
        DescriptionFormat = null;
        AdditionalDescription = null;
        MergeLv = 1;
        IconIdx = 0;
        IsGeneralSkill = false;

    }

    /// <summary>
    /// Resets only these two fields; card, texts and icon keep their values.
    /// </summary>
    public void SetDefaultSkillInfo()
    {
        IsGeneralInfo = false;
        MergeLv = 1;
    }
}
