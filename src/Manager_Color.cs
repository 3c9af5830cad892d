/*
 * Builds one persistent lookup from ColorType to Color out of an Inspector-filled list during
 * Awake. It answers queries for a Color or a hex string. Keys that are not in the table fall back
 * to white in both forms.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ColorObject
{
    public ColorType _colorKey;
    public Color _colorValue;
}

public class MNColor : MonoBehaviour
{
    public static MNColor instance;
    
    private Dictionary<ColorType, Color> _colorTable = new Dictionary<ColorType, Color>();
    
    [SerializeField]
    List<ColorObject> _originalTable;
    private void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
            
            // Only the surviving first instance fills the table. For a repeated key the first
            // entry wins, and later duplicates are logged as errors and skipped.
            for (int iCnt = 0; iCnt < _originalTable.Count; iCnt++)
            {
                if (_colorTable.ContainsKey(_originalTable[iCnt]._colorKey) == false)
                {
                    _colorTable.Add(_originalTable[iCnt]._colorKey, _originalTable[iCnt]._colorValue);
                }
                else
                {
                    Debug.LogError("MNColor has a duplicated color key.");
                }
            }
        }
    }

    public Color GetColor(ColorType colorType)
    {
        if (_colorTable.ContainsKey(colorType))
        {
            return _colorTable[colorType];
        }
        else
            return Color.white;
    }

    public string GetColorHexCode(ColorType colorType)
    {
        if (_colorTable.ContainsKey(colorType))
        {
            // ToHtmlStringRGBA yields eight hex digits including alpha, so opaque red gives
            // "#FF0000FF". The fallback is white in the same format.
            return "#" + ColorUtility.ToHtmlStringRGBA(_colorTable[colorType]);
        }
        else
            return "#ffffffff";
    }
}
