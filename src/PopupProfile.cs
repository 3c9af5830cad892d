/*
 * Popup subtype with no behaviour of its own; its constructor only calls the base one.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupProfile : Popup
{
	public PopupProfile() : base()
	{
	}
}
