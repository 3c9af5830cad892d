/*
 * Abstract base that caches the object's Button in Awake and, in Start, routes its clicks to the
 * subclass OnClick. Start needs that Button to be present.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ButtonBase : MonoBehaviour
{
    protected Button _myBtn;

    public virtual void Awake()
    {
        if (GetComponent<Button>() != null)
            _myBtn = GetComponent<Button>();
    }

    public virtual void Start()
    {
        _myBtn.onClick.AddListener(delegate {
            OnClick();
        });
    }

    public abstract void OnClick();
}
