using System;

/// <summary>
/// One row of spec_box_info's box_info list, copied into SpecBoxInfo.
/// </summary>
[Serializable]
public class PacketDataSpecBoxInfoItem
{
    public int BoxIdx;
    public int BoxTotal;
    public int CardTotal;
    public int AddProbLv;
    public int GoldMin;
    public int GoldMax;
    public int ReCnt;
    public int BoxImg;
}
