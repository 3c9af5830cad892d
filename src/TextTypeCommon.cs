/*
 * Stores an eTxtType chosen per object; Awake has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextTypeCommon : MonoBehaviour
{
	public eTxtType _txtType;

	private Text _txtDesc;

	private void Awake()
	{
	}
}
