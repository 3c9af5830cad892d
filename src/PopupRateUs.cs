/*
 * Runs a two-stage rating prompt. While in the first stage, bRateState is true and a rating of 4
 * or 5 stars opens the store link, while 3 or fewer switches to a second stage. In the second
 * stage, OK opens the support link instead. Both links store CheckRateUs as 1, whereas Later only
 * closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupRateUs : Popup
{
	public GameObject _starBtnGroupObj;
	public GameObject _titleTextObj;
	public GameObject _subTextObj;
	public Text _okButtonText;
	
	[HideInInspector]
	public bool bRateState = true;
	public Button[] _starIconBtns;
	public GameObject[] starImgsObjs;
	private int clickedStarNum = 0;
	
	
	public static PopupRateUs instance = null;

	public override void Awake()
	{
		base.Awake ();
		
		instance = this;
	}

	public override void OnEnable ()
	{
		base.OnEnable ();

		
		bRateState = true;
		SetStarColor(5); //default.
		_starBtnGroupObj.SetActive(true);
		_titleTextObj.SetActive(true);
		_subTextObj.SetActive(false);
		_okButtonText.text = MNSpecData.instance.GetText(603);
	}

	public override void OnClose ()
	{
		base.OnClose ();
	}
	
	
	/// <summary>
	/// Hides every star image and then shows the first num of them. A num larger than
	/// starImgsObjs.Length would index past the end. The OK text is reset to text 603 only for 4 or
	/// 5 stars.
	/// </summary>
	private void SetStarColor(int num)
	{
		for (int i=0; i<starImgsObjs.Length; i++)
		{
			starImgsObjs[i].SetActive(false);
		}
		
		for (int i=0; i<num; i++)
		{
			starImgsObjs[i].SetActive(true);
		}
		
		clickedStarNum = num;

		if (clickedStarNum > 3) {
			_okButtonText.text = MNSpecData.instance.GetText(603);
		}
	}

	public void OnClickOk()
	{
		if( bRateState == true )
		{
			// For example, 5 stars opens the store, while 3 stars keeps the popup open with the
			// star row hidden and text 605 on the button.
			if (clickedStarNum > 3) //4~5.  //기준 3초과. 즉 4, 5
			{
				//평점주러 가기.
				Application.OpenURL(NetworkEntityData.AndroidStoreURL); //android
				PlayerPrefEx.setInt("CheckRateUs", 1);

				this.OnClose();
			}
			else //0 ~ 3, //기준 3이하.
			{
				//텍스트 수정등 UI 구성.
				bRateState = false;
				_starBtnGroupObj.SetActive(false);
				_titleTextObj.SetActive(false);
				_subTextObj.SetActive(true);
				_okButtonText.text = MNSpecData.instance.GetText(605);
			}
		}
		else
		{
			//문의하러 가기.
			Application.OpenURL(NetworkEntityData.ZenDeskURL);
			// The same CheckRateUs flag is stored as in the store branch, so both outcomes mark
			// the prompt as answered.
			PlayerPrefEx.setInt("CheckRateUs", 1);

			this.OnClose();
		}
	}

	public void OnClickLater()
	{
		this.OnClose ();
	}
	
	public void OnClickStar(int num)
	{
		SetStarColor(num);
	}
}
