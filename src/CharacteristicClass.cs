/*
 * Serializable containers for characteristic data: per-page point records, result wrappers that
 * pair a page number with its records, attribute spec rows with minimum, maximum, value and icon
 * fields, and a save list of idx and point pairs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class characteristicData
{
    public int ca_uid = 0;
    public int page = 0;
    public int idx = 0;
    public int point = 0;
}

[Serializable]
public class characteristicChangeResult
{
    public characteristicresultData result;
}

[Serializable]
public class characteristicresultData
{
    public int attribute_page;
    public List<characteristicData> attribute_info;
}

[Serializable]
public class characteristicInitResult
{
    public characteristicInitresultData result;
}

[Serializable]
public class characteristicInitresultData
{
    public int attribute_page;
}

[Serializable]
public class characteristicAttribute
{
    public List<characteristicAttributeData> result;
}

[Serializable]
public class characteristicAttributeData
{
    public int mid;
    public int Idx;
    public int MinUesPt;
    public int MaxPt;
    public float Value;
    public int IconIdx;
}

[Serializable]
public class characteristicSaveAttribute
{
    public List<characteristicSaveAttributeData> attribute_info;
}

[Serializable]
public class characteristicSaveAttributeData
{
    /// <summary>
    /// Save entries carry only idx and point, unlike characteristicData, which also has ca_uid and
    /// page.
    /// </summary>
    public int idx;
    public int point;
}
