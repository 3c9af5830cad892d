/*
 * Shows a loading tooltip under a given parent: CreateToolTip makes one instance from TextObj on
 * first use and reuses it after that. ViewToolContents then fills its text with a random tip, or
 * the arena tip in PvP, and activates the scene tooltip object with the same index as the chosen
 * tip.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ToolTipManager : MonoSingleton<ToolTipManager>
{
	public string[] tipContents;

	public GameObject TextObj;

	private int ran;

	private GameObject game;

	private Text _text;

	public void CreateToolTip(Transform parent, Vector3 Pos, Vector3 scale)
	{
		// Without the spec data singleton, no tooltip is created or shown.
		if (!(null == MNSpecData.instance))
		{
			if (game == null)
			{
				GameObject val = Object.Instantiate<GameObject>(TextObj);
				val.transform.SetParent(parent);
				_text = val.transform.GetComponentInChildren<Text>();
				val.transform.localScale = scale;
				val.transform.localPosition = Pos;
				game = val;
			}
			else
			{
				game.SetActive(true);
				game.transform.SetParent(parent);
				game.transform.localScale = scale;
				game.transform.localPosition = Pos;
			}
			StartCoroutine(ViewToolContents());
		}
	}

	public IEnumerator ViewToolContents()
	{
		// Skips filling the text when the tooltip or a parent is inactive.
		if (!game.activeInHierarchy)
		{
			yield break;
		}
		_text.text = ToolTipContents();
	}

	public string ToolTipContents()
	{
		for (int i = 0; i < MNScene.instance._goTooltip.Length; i++)
		{
			MNScene.instance._goTooltip[i].SetActive(false);
		}
		if (MNUserData.instance != null && MNUserData.instance.InGameType == eInGameType.PvP)
		{
			return MNSpecData.instance.GetText("ArenaToolTip");
		}
		// Remembers the last index and rerolls by recursion until it differs, when there is more
		// than one tip, so the same tip never shows twice in a row.
		int num = ran;
		ran = Random.Range(0, tipContents.Length);
		if (num == ran && tipContents.Length > 1)
		{
			return ToolTipContents();
		}
		MNScene.instance._goTooltip[ran].SetActive(true);
		return MNSpecData.instance.GetText(tipContents[ran]);
	}
}
