/*
 * Displays the countdown held in the user data's refresh-expiry seconds as HH:mm:ss, rewritten
 * about once a second. The text is hidden whenever the arena ticket count has reached the maximum,
 * which Start reads from a spec option. The maximum defaults to 20 if that option is absent, and
 * becomes 0 if its value fails to parse.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ArenaTicketTimer : MonoBehaviour
{
	[SerializeField]
	private Text _txtArenaTicketTimer;

	private int _arenaMaxTicketCount = 20;

	private TimeSpan _arenaTicketTimer;

	private float _lastExpireTime;

	private float _pasTime;

	private float _oneSec;

	private void Start()
	{
		SpecOption option = MNSpecData.instance.GetOption(eOptionType.ArenaMaxTicket);
		if (option != null)
		{
			int.TryParse(option.option_value, out _arenaMaxTicketCount);
		}
	}

	private void LateUpdate()
	{
		if (_arenaMaxTicketCount <= MNUserData.instance.arena_ticket)
		{
			if (_txtArenaTicketTimer.gameObject.activeInHierarchy)
			{
				_txtArenaTicketTimer.gameObject.SetActive(value: false);
			}
		}
		else
		{
			if (!_txtArenaTicketTimer.gameObject.activeInHierarchy)
			{
				_txtArenaTicketTimer.gameObject.SetActive(value: true);
			}
			// The accumulator is reset to zero rather than reduced by one second, so each tick
			// drops its leftover fraction. On first showing, the text keeps its old content until
			// a full second has passed.
			_oneSec += Time.deltaTime;
			if (_oneSec >= 1f)
			{
				_oneSec = 0f;
				_arenaTicketTimer = TimeSpan.FromSeconds(MNUserData.instance._expireRefreshTime);
				// TimeSpan.Hours excludes whole days, so 90000 seconds shows as 01:00:00.
				_txtArenaTicketTimer.text = $"{_arenaTicketTimer.Hours:00}:{_arenaTicketTimer.Minutes:00}:{_arenaTicketTimer.Seconds:00}";
			}
		}
	}
}
