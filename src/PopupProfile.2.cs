/*
 * Declares PopupProfile as a Popup with no members of its own.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using JsonFx.Json;

public class PopupProfile : Popup {
}
