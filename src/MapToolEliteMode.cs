/*
 * Edits one MapToolEliteData through nine input fields. Each field's end-edit handler parses its
 * text into its own member, and RefreshUI writes every member back into the fields. Awake wires
 * the handlers and sets the static instance. OnEnable refreshes, so the panel shows the current
 * data each time it is shown, even if data was replaced while the panel was hidden.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map tool's panel for the elite (mercury) mode: the elite enemy's card index, star, time,
/// level, ability levels, damage, HP and move speed. Edits go straight into data, which
/// MNMapTool saves with the stage.
/// </summary>
public class MapToolEliteMode : MonoBehaviour
{
    public static MapToolEliteMode instance;

    public InputField _inputIdx;
    public InputField _inputStar;
    public InputField _inputTime;
    public InputField _inputLevel;
    public InputField _inputAbil1;
    public InputField _inputAbil2;
    public InputField _inputDamage;
    public InputField _inputHp;
    public InputField _inputMoveSpeed;

    [HideInInspector]
    public MapToolEliteData data = new MapToolEliteData();

    void Awake()
    {
        // If more than one panel wakes, instance points to the last one.
        instance = this;

        // An emptied field leaves its member unchanged, so clearing a field does not reset the
        // value to 0.
        _inputIdx.onEndEdit.AddListener(str => { if (str.Length != 0) data.idx = int.Parse(str); });
        _inputStar.onEndEdit.AddListener(str => { if (str.Length != 0) data.star = int.Parse(str); });
        // Time and move speed are parsed as float and may hold fractions; every other field is
        // parsed as a whole number.
        _inputTime.onEndEdit.AddListener(str => { if (str.Length != 0) data.time = float.Parse(str); });
        _inputLevel.onEndEdit.AddListener(str => { if (str.Length != 0) data.level = int.Parse(str); });
        _inputAbil1.onEndEdit.AddListener(str => { if (str.Length != 0) data.abill1 = int.Parse(str); });
        _inputAbil2.onEndEdit.AddListener(str => { if (str.Length != 0) data.abill2 = int.Parse(str); });
        _inputDamage.onEndEdit.AddListener(str => { if (str.Length != 0) data.damage = int.Parse(str); });
        _inputHp.onEndEdit.AddListener(str => { if (str.Length != 0) data.hp = int.Parse(str); });
        _inputMoveSpeed.onEndEdit.AddListener(str => { if (str.Length != 0) data.moveSpeed = float.Parse(str); });
    }

    void OnEnable()
    {
        RefreshUI();
    }

    /// <summary>
    /// RefreshUI is public, so data set from outside can be shown while the panel stays open.
    /// </summary>
    public void RefreshUI()
    {
        _inputIdx.text = data.idx.ToString();
        _inputStar.text = data.star.ToString();
        _inputTime.text = data.time.ToString();
        _inputLevel.text = data.level.ToString();
        _inputAbil1.text = data.abill1.ToString();
        _inputAbil2.text = data.abill2.ToString();
        _inputDamage.text = data.damage.ToString();
        _inputHp.text = data.hp.ToString();
        _inputMoveSpeed.text = data.moveSpeed.ToString();
    }
}
