using UnityEngine;

/// <summary>
/// The index, the occupied flag and the card reference here are kept in step by UICard.
/// </summary>
[System.Serializable]
public class UICardSlot : MonoBehaviour 
{
	/// <summary>
	/// The index.
	/// </summary>
	public int _idx;
	/// <summary>
	/// If set to <c>true</c> have.
	/// </summary>
	public bool _have;
	/// <summary>
	/// The transform.
	/// </summary>
	public Transform _transform;
	/// <summary>
	/// The UI card.
	/// </summary>
	public UICard _uiCard;
	/// <summary>
	/// The rect transform.
	/// </summary>
	public RectTransform _rectTransform;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		_transform = transform;
		_rectTransform = GetComponent<RectTransform>();
	}
}
