/*
 * Notice popup: shows the notice text and a "don't show today" toggle, whose state is saved to
 * player prefs on close.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class PopupNotice : Popup
{
    public override void OnEnable()
    {
        base.OnEnable();

        Init();
    }

    private void Init()
    {
      
        _checkOnOff.onValueChanged.AddListener(delegate (bool a)
        {
            checkValueChanged(_checkOnOff);

        });

        // The toggle starts on only when the stored flag is exactly 1.
        if (NetworkEntityData.NoticeCheckTodayShow == 1)
        {
            _checkOnOff.isOn = true;
        }
        else
        {
            _checkOnOff.isOn = false;
        }

        string str = _noticeData;

        if (str.Length > 0)
        {
            // Turns literal backslash-n sequences in the notice text into real line breaks.
            _txtDesc.text = str.Replace("\\n", "\n");

            // Short text gets a fixed height of 500 with the size fitter off; longer text keeps
            // the fitter, and the block is then moved to y 0.
            if (_txtDesc.preferredHeight < 500f)
            {
                _rtDesc.GetComponent<ContentSizeFitter>().enabled = false;
                _rtDesc.sizeDelta = new Vector2(_rtDesc.sizeDelta.x, 500f);
            }
            _rtDesc.localPosition = new Vector2(_rtDesc.localPosition.x, 0f);
        }
    }
   
    private void checkValueChanged(Toggle change)
    {
        Debug.LogWarning("하루 안보기 ? : " + change.isOn + " : " + DateTime.UtcNow.ToLocalTime().Hour);

        _checkOnOff.isOn = change.isOn;
    }

    public override void OnClose()
    {
        base.OnClose();

        CvsTopBar.instance.badgeNotice.SetActive(false);

        // The toggle is written back as 1 or 0 and saved under the "NoticeCheckTodayShow" key.
        if (_checkOnOff.isOn == true)
        {
            NetworkEntityData.NoticeCheckTodayShow = 1;
        }
        else
        {
            NetworkEntityData.NoticeCheckTodayShow = 0;
        }

        PlayerPrefEx.setInt("NoticeCheckTodayShow", NetworkEntityData.NoticeCheckTodayShow); //값 업데이트.
    }
}
