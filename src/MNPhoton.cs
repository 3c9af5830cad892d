/*
 * Runs arena matchmaking and the live PvP link over Photon PUN for a two-player battle. Connect
 * uses spec options and the player's arena record to choose between an AI opponent and real
 * matchmaking. Real matchmaking joins random rooms with a widening MMR window and creates a room
 * when joins run out; timers in Update fall back to AI after repeated timeouts or 35 seconds in
 * total. Once a second player is present, StartPvp and Send_InitData exchange profiles and a
 * master-chosen start time. During battle, Update advances a local _syncTime clock and speeds up
 * Time.timeScale when it lags PhotonNetwork.Time. Send_* methods raise reliable, room-cached
 * events that OnEvent routes to OnCallBack_* handlers, which queue any event stamped later than
 * _syncTime until the clock reaches it.
 */
using DG.Tweening;
using ExitGames.Client.Photon;
using MovementEffects;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MNPhoton : MonoBehaviourPunCallbacks, IOnEventCallback
{
	/// <summary>
	/// Singleton reference assigned in Awake; the Send_* methods read _pvpTimeScale through it.
	/// </summary>
	public static MNPhoton instance;

	/// <summary>
	/// Index 0 places the ping display for the loading and matching screen, index 1 for battle.
	/// </summary>
	public Transform[] _tsPingPos;

	public Transform _tsPing;

	/// <summary>
	/// Gates the per-frame ping, clock and event-replay work in Update, and whether
	/// OnConnectedToMaster starts joining rooms.
	/// </summary>
	private bool _isConnecting;

	public Text _txtDesc;

	public Text _txtPing;

	public GameObject _cvsPing;

	public GameObject[] _goPingIcon;

	public Color[] _colorPing;

	public GameObject _cvsLoading;

	/// <summary>
	/// Local battle clock in PhotonNetwork.Time units, advanced by scaled deltaTime; -1 means no
	/// battle is running. Incoming events stamped later than this value are queued.
	/// </summary>
	public double _syncTime;

	/// <summary>
	/// Catch-up time scale. While Time.timeScale equals it, the Send_* methods raise no events.
	/// </summary>
	public float _pvpTimeScale;

	/// <summary>
	/// Copied into Application.runInBackground every frame; true on any server pick other than
	/// Live.
	/// </summary>
	public bool _backGround;

	public bool _speedMod;

	public bool _gameEnd;

	public bool _playerOut;

	public bool _playerReMatch;

	public Image _imgBg;

	public Button _btnBackClose;

	public bool TestMode;

	public bool _isStart;

	/// <summary>
	/// Number of join attempts allowed in one matching round before this client creates its own
	/// room; it starts at 1 and NotFindUser adds one per timed-out round.
	/// </summary>
	public int _tryCountMax;

	public int _tryCount;

	/// <summary>
	/// Count of matching rounds that timed out; reaching the spec's COverTime switches to an AI
	/// opponent.
	/// </summary>
	public int _mRepeatCnt;

	/// <summary>
	/// Seconds since this client created a room, or -1 when not waiting; exceeding HOverTime counts
	/// as a failed round.
	/// </summary>
	public float _matchTime;

	public PacketDataSpecArenaMatchResult _specArenaMatch;

	/// <summary>
	/// Total matchmaking time, or -1 when stopped; passing 35 seconds forces the AI fallback.
	/// </summary>
	public float _matchAllTime;

	private int _backGroundUnixTime;

	private int _resetBeforeTime;

	private float _randPingTime;

	/// <summary>
	/// AI index used last time, which the random AI pick tries to avoid repeating.
	/// </summary>
	public int _beforeAiIdx;

	/// <summary>
	/// Seconds since matching began, or -1 when stopped; after 3 seconds the match-count log
	/// request is sent once.
	/// </summary>
	public float _serverSendMatchTime;

	public float _serverSendMatchTimeTemp;

	public bool _pauseStatus;

	public bool _matchCountSend;

	public int _diffAiIdx;

	public int _myScore;

	public int _enemyScore;

	/// <summary>
	/// Events whose Photon timestamp was ahead of _syncTime on arrival, replayed by
	/// UpdatePvpEventSync.
	/// </summary>
	public List<PvpEvent> _pvpEventList = new List<PvpEvent>();

	private byte _maxPlayer = 2;

	private string gameVersion = "1";

	/// <summary>
	/// PhotonNetwork.Time at which the battle starts in the Stage scene; -1 when none is pending.
	/// </summary>
	public double _readyTime = -1.0;

	public double _readyTimeTemp = -1.0;

	public int _mmr = 1;

	/// <summary>
	/// Value 1 means normal play, 0 loads an AITest stage, -1 starts an AI battle directly, and any
	/// other value replaces _mmr in ResetData.
	/// </summary>
	public int _testMatch = 1;

	/// <summary>
	/// Unix time of the first Update that saw user data; the arena countdowns are measured from it.
	/// </summary>
	private int _resetTimeStart = -1;

	public bool IsMaster()
	{
		return PhotonNetwork.IsMasterClient;
	}

	public double GetTime()
	{
		return PhotonNetwork.Time;
	}

	public void BgFadeIn()
	{
		_imgBg.color = new Color(0f, 0f, 0f, 0f);
		_imgBg.DOFade(1f, 0.5f);
	}

	public void LeaveRoom()
	{
		PhotonNetwork.LeaveRoom(true);
	}

	public void GameEnd()
	{
		_gameEnd = true;
		_syncTime = -1.0;
		_speedMod = false;
	}

	/// <summary>
	/// Clears matching state before each Connect and on teardown. It does not touch
	/// _serverSendMatchTime, so callers set that after calling it.
	/// </summary>
	public void ResetData()
	{
		_matchCountSend = false;
		_isConnecting = false;
		_matchAllTime = -1f;
		// Reloads the match limits (search ranges, timeouts) for the player's current arena tier.
		_specArenaMatch = MNSpecData.instance.GetArenaMatchData(MNUserData.instance.GetArenaTierIdx());
		print("나의 PVP티어는? " + MNUserData.instance.GetArenaTierIdx());
		_tryCount = 0;
		_matchTime = -1f;
		_mmr = MNUserData.instance.pvpScore;
		if (_testMatch != 1)
		{
			_mmr = _testMatch;
		}
		_isStart = false;
		// One join attempt per round until NotFindUser raises the limit.
		_tryCountMax = 1;
		_mRepeatCnt = 0;
		_gameEnd = false;
		_syncTime = -1.0;
		_readyTime = -1.0;
		_btnBackClose.gameObject.SetActive(true);
		_playerReMatch = false;
		_playerOut = false;
		_speedMod = false;
		_tsPing.localPosition = _tsPingPos[0].localPosition;
	}

	private void Awake()
	{
		// Every sentinel below is -1 so that Update and UpdateMatch treat all timers as stopped
		// until matching begins.
		PhotonNetwork.AutomaticallySyncScene = true;
		_btnBackClose.onClick.AddListener(OnClickDis);
		_resetBeforeTime = -1;
		_readyTime = -1.0;
		_matchTime = -1f;
		_matchAllTime = -1f;
		_resetTimeStart = -1;
		_serverSendMatchTime = -1f;
		_syncTime = -1.0;
		instance = this;
		_backGround = !IRVManager.instance.ServerPick.Equals(eServerPick.Live);
	}

	private void Update()
	{
		if (_serverSendMatchTime != -1f)
		{
			_serverSendMatchTime += Time.deltaTime;
			// _matchCountSend makes the log request fire only once per matching session.
			if (!_matchCountSend && _serverSendMatchTime >= 3f)
			{
				MNNetwork.instance.Protocol_arena_match_count_log_Req();
				MNNetwork.instance.SendFirstPacketInProtocolQueue();
				_matchCountSend = true;
			}
		}
		if (MNUserData.instance != null)
		{
			if (_resetTimeStart == -1)
			{
				_resetTimeStart = Util.GetUnixTime();
			}
			// Remaining seconds equal the value from user data minus Unix seconds elapsed since
			// _resetTimeStart, clamped at 0; for example, 600 with 90 seconds elapsed gives 510.
			int num = MNUserData.instance._arenaResetTime - (Util.GetUnixTime() - _resetTimeStart);
			if (num < 0)
			{
				num = 0;
			}
			MNUserData.instance._arenaResetTimeTemp = num;
			int num2 = MNUserData.instance._arenaNextTime - (Util.GetUnixTime() - _resetTimeStart);
			if (num2 < 0)
			{
				num2 = 0;
			}
			MNUserData.instance._arenaNextTimeTemp = num2;
		}
		if (_matchAllTime != -1f)
		{
			_matchAllTime += Time.deltaTime;
			// Overall fallback: even while Photon matching is still in progress, 35 seconds
			// without a start switches to an AI battle.
			if (_matchAllTime > 35f)
			{
				StartSettingAI();
			}
		}
		// The opponent left while the loading screen was still up, so the match is torn down.
		if (_cvsLoading.activeSelf && _playerOut)
		{
			DisConnect();
		}
		UpdateMatch();
		Application.runInBackground = _backGround;
		if (_gameEnd || !_isConnecting)
		{
			_cvsPing.SetActive(false);
		}
		else
		{
			UpdatePing();
			UpdateTime();
			UpdatePvpEventSync();
		}
	}

	private void UpdateMatch()
	{
		// Once a battle has started, the room-wait timer is cancelled instead of advanced.
		if (_matchTime == -1f || _isStart)
		{
			_matchTime = -1f;
			return;
		}
		_matchTime += Time.deltaTime;
		if (_specArenaMatch.HOverTime < _matchTime)
		{
			_matchTime = -1f;
			NotFindUser();
		}
	}

	private void StartPvpAI()
	{
		_matchAllTime = -1f;
		// Random.Range with int arguments excludes the upper bound, so the fake opponent score is
		// within ±10 of the player's and is then floored at 100; for example, a score of 95 gives
		// 85 to 105, and anything below 100 becomes 100.
		MNUserData.instance._enemyScore = UnityEngine.Random.Range(MNUserData.instance.pvpScore - 10, MNUserData.instance.pvpScore + 11);
		if (MNUserData.instance._enemyScore < 100)
		{
			MNUserData.instance._enemyScore = 100;
		}
		MNUserData.instance._enemyCauid = 0;
		MNUserData.instance._enemyUserNick = MNUserData.instance.GetArenaAI(0).AIName;
		_cvsLoading.SetActive(false);
		_tsPing.localPosition = _tsPingPos[1].localPosition;
		MNUserData.instance._eArenaMode = eArenaMode.AI;
		MNUI.instance.AllPopLayer();
		MNUI.instance.OnActiveCanvas(eCanavs.CvsBattle, true);
		MNScene.instance.LoadScene("Stage");
	}

	/// <summary>
	/// Switches to an AI opponent: stops every matching timer, disconnects Photon, picks the AI,
	/// logs the match count and starts the battle after a short delay. A diffAiIdx of -1 means pick
	/// by MMR; any other value is used as the AI index directly.
	/// </summary>
	private void StartSettingAI(int diffAiIdx = -1)
	{
		_serverSendMatchTimeTemp = _serverSendMatchTime;
		_serverSendMatchTime = -1f;
		_matchAllTime = -1f;
		ResetData();
		_isConnecting = false;
		_syncTime = -1.0;
		PhotonNetwork.Disconnect();
		_txtDesc.text = MNSpecData.instance.GetText("arena_046");
		_btnBackClose.gameObject.SetActive(false);
		_diffAiIdx = diffAiIdx;
		if (diffAiIdx == -1)
		{
			// The MMR lookup is capped at 9999.
			List<ArenaAI> arenaMMRAiData = MNSpecData.instance.GetArenaMMRAiData(MNUserData.instance.pvpScore <= 9999 ? MNUserData.instance.pvpScore : 9999);
			int num = 0;
			// Up to 9 random draws look for an AI different from the previous one. If every draw
			// hits the previous index, _aiEnemyIdx is left with whatever value it already held.
			while (arenaMMRAiData.Count > 0 && num <= 8)
			{
				num++;
				int index = UnityEngine.Random.Range(0, arenaMMRAiData.Count);
				if (arenaMMRAiData[index].Idx != _beforeAiIdx)
				{
					MNUserData.instance._aiEnemyIdx = arenaMMRAiData[index].Idx;
					_beforeAiIdx = MNUserData.instance._aiEnemyIdx;
					break;
				}
			}
			print("일반 매칭 " + MNUserData.instance._aiEnemyIdx);
		}
		else
		{
			MNUserData.instance._aiEnemyIdx = diffAiIdx;
			print("diff 매칭 " + diffAiIdx);
		}
		MNNetwork.instance.Protocol_arena_match_count_log_Req();
		MNNetwork.instance.SendFirstPacketInProtocolQueue();
		// Random.Range(4, 6) on ints yields 4 or 5 seconds before StartPvpAI runs.
		DOTween.Sequence().InsertCallback(UnityEngine.Random.Range(4, 6), delegate
		{
			StartPvpAI();
		});
	}

	/// <summary>
	/// Called when a created room waited past HOverTime. It either gives up for AI or starts
	/// another round that allows one more join attempt.
	/// </summary>
	private void NotFindUser()
	{
		_mRepeatCnt++;
		if (_specArenaMatch.COverTime <= _mRepeatCnt)
		{
			MNUserData.instance._eArenaMode = eArenaMode.AI;
			StartSettingAI();
			return;
		}
		_tryCountMax++;
		_tryCount = 0;
		if (PhotonNetwork.CurrentRoom != null)
		{
			// After leaving the room, PUN returns to the master server, and OnConnectedToMaster
			// starts the next join round.
			LeaveRoom();
		}
		else
		{
			JoinRoom();
		}
	}

	private void UpdatePing()
	{
		int ping = PhotonNetwork.GetPing();
		int num = 0;
		// Buckets ping as 0 below 150 ms, 1 from 150 to 249 ms and 2 at 250 ms or more; only
		// bucket 2 shows the network warning icon.
		num = ((ping < 150) ? 0 : ((ping >= 250) ? 2 : 1));
		if (CvsBattle.instance != null)
		{
			if (num == 2)
			{
				CvsBattle.instance._goNetCheckIcon.SetActive(true);
			}
			else
			{
				CvsBattle.instance._goNetCheckIcon.SetActive(false);
			}
		}
	}

	private void UpdateTime()
	{
		if (_syncTime != -1.0 && !_pauseStatus)
		{
			_syncTime += Time.deltaTime;
			// When Photon time is more than 0.1 s ahead of the local clock, the game speeds up so
			// that _syncTime, fed by scaled deltaTime, catches up while touch is locked.
			if (!_speedMod && PhotonNetwork.Time - _syncTime > 0.10000000149011612)
			{
				if (CvsBattle.instance != null)
				{
					CvsBattle.instance._goTouchLock.SetActive(true);
				}
				_speedMod = true;
				float num = (float)Math.Abs(PhotonNetwork.Time - _syncTime);
				print("time : " + num + " PhotonNetwork.Time : " + PhotonNetwork.Time + " _syncTime : " + _syncTime);
				// The scale is half the gap but never below 2. A 3 s gap gives 1.5, which becomes
				// 3.5, while a 10 s gap gives 5.
				_pvpTimeScale = num / 2f;
				if (_pvpTimeScale < 2f)
				{
					_pvpTimeScale = 3.5f;
				}
				Time.timeScale = _pvpTimeScale;
				return;
			}
			// Normal speed returns once the gap has closed to 0.1 s or less.
			if (_speedMod && PhotonNetwork.Time - _syncTime <= 0.10000000149011612)
			{
				OnSpeedModeClose();
			}
		}
		// Both clients start at the same Photon time, chosen by the master in Send_InitData, and
		// _syncTime is seeded there so later event timestamps line up.
		if (_readyTime != -1.0 && Application.loadedLevelName == "Stage" && PhotonNetwork.Time >= _readyTime)
		{
			_cvsLoading.SetActive(false);
			MNBattle.instance.StartPvp();
			_tsPing.localPosition = _tsPingPos[1].localPosition;
			_readyTime = -1.0;
			_syncTime = PhotonNetwork.Time;
		}
	}

	private void UpdatePvpEventSync()
	{
		if (_pvpEventList.Count == 0)
		{
			return;
		}
		for (int i = 0; i < _pvpEventList.Count; i++)
		{
			// Replays every queued event whose timestamp the local clock has reached. The handler
			// re-checks against _syncTime, finds it has passed, and applies the event instead of
			// queueing it again.
			if (!(_pvpEventList[i].photonTime > _syncTime))
			{
				switch (_pvpEventList[i].pvpEventType)
				{
				case ePvpEventType.Summon:
					OnCallBackInstantiateChar(_pvpEventList[i].GetObject());
					break;
				case ePvpEventType.Damage:
					OnCallBack_HitDamageChar(_pvpEventList[i].GetObject());
					break;
				case ePvpEventType.Heal:
					OnCallBack_HitHeal(_pvpEventList[i].GetObject());
					break;
				case ePvpEventType.CCSkill:
					OnCallBack_HitCC(_pvpEventList[i].GetObject());
					break;
				case ePvpEventType.HeroSkill:
					OnCallBack_HeroSkill(_pvpEventList[i].GetObject());
					break;
				case ePvpEventType.VayneSkelSummon:
					OnCallBack_VayneSkelSummon(_pvpEventList[i].GetObject());
					break;
				}
				_pvpEventList.RemoveAt(i);
				// Removing in place shifts later items down, so the index steps back to avoid
				// skipping one.
				i--;
			}
		}
	}

	/// <summary>
	/// Tears down a finished battle and returns to the lobby. It acts only in the Stage scene after
	/// _gameEnd; otherwise it does nothing, which is why OnDisconnected can call it
	/// unconditionally.
	/// </summary>
	public void SceneMove(bool timeOut = false)
	{
		if (!(Application.loadedLevelName == "Stage"))
		{
			return;
		}
		if (_gameEnd)
		{
			ResetData();
			_cvsLoading.SetActive(false);
			MNUserData.instance._eArenaMode = eArenaMode.None;
			Timing.KillCoroutines();
			DOTween.KillAll(complete: true);
			MNBattle.instance.End();
			Time.timeScale = 1f;
			MNUI.instance.OnActiveCanvas(eCanavs.CvsBattle, false);
			if (CvsArenaResult.instance != null)
			{
				CvsArenaResult.instance.SetActive(false);
			}
			MNScene.instance.LoadScene("Lobby");
			if (timeOut)
			{
				// The timeout alert is delayed 0.5 s so that it appears after the lobby load
				// starts.
				DOTween.Sequence().InsertCallback(0.5f, delegate
				{
					MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText("arena_064"));
				});
			}
			MNUI.instance.OnActiveCanvas(eCanavs.CvsArena, true);
		}
	}

	/// <summary>
	/// Entered on both clients once the room holds two players. It cancels any pending AI switch
	/// tagged "Arena_Ai_Delay" and sends this player's init data.
	/// </summary>
	public void StartPvp()
	{
		_serverSendMatchTimeTemp = _serverSendMatchTime;
		_serverSendMatchTime = -1f;
		_matchAllTime = -1f;
		DOTween.Kill("Arena_Ai_Delay");
		if (PhotonNetwork.IsMasterClient)
		{
			// The master hides and closes the room so that no third player can match into it.
			PhotonNetwork.CurrentRoom.IsOpen = false;
			PhotonNetwork.CurrentRoom.IsVisible = false;
		}
		MNUserData.instance._eArenaMode = eArenaMode.Player;
		_readyTime = -1.0;
		_isStart = true;
		_gameEnd = false;
		_playerReMatch = false;
		_cvsLoading.SetActive(true);
		_tsPing.localPosition = _tsPingPos[0].localPosition;
		_btnBackClose.gameObject.SetActive(false);
		_txtDesc.text = MNSpecData.instance.GetText("arena_046");
		MNUI.instance.AllPopLayer();
		MNUI.instance.OnActiveCanvas(eCanavs.CvsBattle, true);
		instance.Send_InitData();
	}

	/// <summary>
	/// In Player mode, nothing happens when Photon is already disconnected, because OnDisconnected
	/// has already called SceneMove. In other modes it goes straight to SceneMove.
	/// </summary>
	public void DisConnect()
	{
		if (MNUserData.instance._eArenaMode == eArenaMode.Player)
		{
			if (!PhotonNetwork.IsConnected)
			{
				return;
			}
			_isConnecting = false;
			_syncTime = -1.0;
			PhotonNetwork.Disconnect();
		}
		SceneMove();
	}

	/// <summary>
	/// Chooses a random AI of the given difficulty and switches to it after 1 to 2.5 seconds. The
	/// tween id lets StartPvp or OnClickDis cancel the switch.
	/// </summary>
	private void DiffMatch(int diff)
	{
		print("AI 난이도 매칭 시작,  난이도: " + diff);
		ArenaAI randomDifficultyAI = MNSpecData.instance.GetRandomDifficultyAI(diff);
		_matchAllTime = -1f;
		MNUserData.instance._eArenaMode = eArenaMode.AI;
		DOTween.Sequence().InsertCallback(UnityEngine.Random.Range(1f, 2.5f), delegate
		{
			StartSettingAI(randomDifficultyAI.Idx);
		}).SetId("Arena_Ai_Delay");
	}

	private void NomalMatch()
	{
		print("일반 매칭 시작");
		// Players below the ArenaAiMinMMR option get an AI opponent; everyone else connects to
		// Photon, and OnConnectedToMaster continues from there.
		int num = int.Parse(MNSpecData.instance.GetOption(eOptionType.ArenaAiMinMMR).option_value);
		// Starts the 35-second overall fallback checked in Update.
		_matchAllTime = 0f;
		if (MNUserData.instance.pvpScore < num)
		{
			_matchAllTime = -1f;
			MNUserData.instance._eArenaMode = eArenaMode.AI;
			DOTween.Sequence().InsertCallback(UnityEngine.Random.Range(1f, 2.5f), delegate
			{
				StartSettingAI();
			}).SetId("Arena_Ai_Delay");
		}
		else
		{
			PhotonNetwork.GameVersion = gameVersion;
			PhotonNetwork.ConnectUsingSettings();
		}
	}

	public void Connect()
	{
		// Matching requires a full five-card deck.
		if (MNUserData.instance.GetUserDeckData().slotList.Count != 5)
		{
			MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText("arena_028"));
			return;
		}
		_serverSendMatchTime = -1f;
		if (CvsArenaResult.instance != null)
		{
			CvsArenaResult.instance._reTryCnt = 0;
		}
		_cvsPing.SetActive(false);
		// Test modes skip Photon entirely.
		if (_testMatch == 0 || _testMatch == -1)
		{
			ResetData();
			_serverSendMatchTime = 0f;
			if (_testMatch == -1)
			{
				StartPvpAI();
				return;
			}
			MNUserData.instance._eArenaMode = eArenaMode.AITest;
			MNUI.instance.AllPopLayer();
			MNUI.instance.OnActiveCanvas(eCanavs.CvsBattle, true);
			MNScene.instance.LoadScene("Stage");
			return;
		}
		// A visible loading canvas means a matching session is already running.
		if (_cvsLoading.activeSelf)
		{
			return;
		}
		// Used again in OnApplicationPause as the cutoff, in seconds, for time away during an AI
		// battle.
		PhotonNetwork.BackgroundTimeout = 10f;
		MNUserData.instance._eArenaMode = eArenaMode.Player;
		ResetData();
		_serverSendMatchTime = 0f;
		_isConnecting = true;
		_cvsLoading.SetActive(true);
		BgFadeIn();
		_txtDesc.text = MNSpecData.instance.GetText("arena_017");
		// Percentage option turned into a fraction, so 40 becomes 0.4.
		float num = float.Parse(MNSpecData.instance.GetOption(eOptionType.ArenaAiOddsPer).option_value) * 0.01f;
		int num2 = int.Parse(MNSpecData.instance.GetOption(eOptionType.ArenaAiPlayCnt).option_value);
		// Win rate as wins over total games. With no games played this is 0/0, which is NaN, and
		// the later num3 < num test is false.
		float num3 = (float)MNUserData.instance._arenaInfo.league_win / ((float)MNUserData.instance._arenaInfo.league_win + (float)MNUserData.instance._arenaInfo.league_lose);
		print("나의 승률은 ?" + num3);
		print("나의 플레이 횟수는 ?" + (MNUserData.instance._arenaInfo.league_win + MNUserData.instance._arenaInfo.league_lose));
		List<int> list = new List<int>();
		Util.ReplaceJsonArray(MNSpecData.instance.GetOption(eOptionType.ArenaAiPoint3).option_value, list);
		int league_ai_score = MNUserData.instance._arenaInfo.league_ai_score;
		print("이전 ai 점수 : " + league_ai_score);
		// Decision order: a first arena match uses the default difficulty. A player with few games
		// whose AI score is at least the upper Point3 bound gets normal matching. A win rate below
		// the odds option uses the default difficulty. An AI score below the upper Point3 bound
		// adjusts difficulty from the last AI. Everything else gets normal matching. For example,
		// 3 wins and 7 losses against a 0.4 option gives 0.3, so DiffMatch runs with the default
		// difficulty.
		if (MNUserData.instance._arenaInfo.first_arena == 0)
		{
			int diff = int.Parse(MNSpecData.instance.GetOption(eOptionType.ArenaAiDefaultDiff).option_value);
			DiffMatch(diff);
		}
		else if (MNUserData.instance._arenaInfo.league_win + MNUserData.instance._arenaInfo.league_lose < num2 && list[1] <= league_ai_score)
		{
			NomalMatch();
		}
		else if (num3 < num)
		{
			int diff2 = int.Parse(MNSpecData.instance.GetOption(eOptionType.ArenaAiDefaultDiff).option_value);
			DiffMatch(diff2);
		}
		else if (list[1] > league_ai_score)
		{
			int num4 = int.Parse(MNSpecData.instance.GetOption(eOptionType.ArenaAiPoint1).option_value);
			List<int> list2 = new List<int>();
			Util.ReplaceJsonArray(MNSpecData.instance.GetOption(eOptionType.ArenaAiPoint2).option_value, list2);
			ArenaAI arenaAiData = MNSpecData.instance.GetArenaAiData(MNUserData.instance._arenaInfo.league_ai_idx);
			print("이전 ai 난이도 : " + arenaAiData.Difficulty);
			// An AI score below Point1 lowers the previous AI's difficulty by one, but not below
			// 1. A score inside the Point2 range keeps the difficulty, and a score inside the
			// Point3 range raises it by one; outside Point3, normal matching is used.
			if (league_ai_score < num4)
			{
				int diff3 = (arenaAiData.Difficulty - 1 <= 1) ? 1 : (arenaAiData.Difficulty - 1);
				DiffMatch(diff3);
			}
			else if (league_ai_score >= list2[0] && league_ai_score <= list2[1])
			{
				DiffMatch(arenaAiData.Difficulty);
			}
			else
			{
				if (league_ai_score < list[0] || league_ai_score > list[1])
				{
					NomalMatch();
					return;
				}
				DiffMatch(arenaAiData.Difficulty + 1);
			}
		}
		else
		{
			NomalMatch();
		}
	}

	/// <summary>
	/// Creates a two-player room whose lobby-visible property C0 holds the MMR that SQL lobby
	/// filters in JoinRoom match against. It also starts _matchTime, so the wait is limited by
	/// HOverTime.
	/// </summary>
	private void CreateRoom(int mmr = 0)
	{
		if (_isStart)
		{
			return;
		}
		// Top-tier players create rooms tagged with ARENA_MAX_TIER, so that only other top-tier
		// players, who filter on that exact value, join them.
		if (MNUserData.instance.GetArenaTierIdx() >= MNSpecData.instance._specArenaMatchList.Count)
		{
			mmr = GlobalNew.ARENA_MAX_TIER;
			print("최고 티어 - 방만듬");
		}
		RoomOptions roomOptions = new RoomOptions
		{
			CustomRoomPropertiesForLobby = new string[1]
			{
				"C0"
			}
		};
		roomOptions.CustomRoomProperties = new Hashtable
		{
			{ "C0", mmr }
		};
		roomOptions.MaxPlayers = _maxPlayer;
		TypedLobby typedLobby = new TypedLobby("LOBBY", LobbyType.SqlLobby);
		PhotonNetwork.CreateRoom(null, roomOptions, typedLobby);
		_matchTime = 0f;
		print("CreateRoom");
	}

	/// <summary>
	/// Tries one random join within the current MMR window, or connects to Photon first when not
	/// connected.
	/// </summary>
	private void JoinRoom()
	{
		if (_isStart)
		{
			return;
		}
		if (PhotonNetwork.IsConnected)
		{
			if (MNUserData.instance.GetArenaTierIdx() >= MNSpecData.instance._specArenaMatchList.Count)
			{
				print("최고 티어 - 조인");
				Hashtable expectedCustomRoomProperties = new Hashtable
				{
					{ "C0", GlobalNew.ARENA_MAX_TIER }
				};
				TypedLobby typedLobby = new TypedLobby("LOBBY", LobbyType.SqlLobby);
				PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, _maxPlayer, MatchmakingMode.FillRoom, typedLobby, null);
				return;
			}
			_tryCount++;
			int num = 0;
			int num2 = 0;
			// The window widens with each attempt: ±FSRange first, then ±(FSRange + SRInc ×
			// (tryCount−1)). For example, with an MMR of 1200, FSRange 50 and SRInc 25, the first
			// try covers 1150 to 1250 and the third covers 1100 to 1300.
			if (_tryCount == 1)
			{
				num = _mmr - _specArenaMatch.FSRange;
				num2 = _mmr + _specArenaMatch.FSRange;
			}
			else
			{
				num = _mmr - (_specArenaMatch.FSRange + _specArenaMatch.SRInc * (_tryCount - 1));
				num2 = _mmr + (_specArenaMatch.FSRange + _specArenaMatch.SRInc * (_tryCount - 1));
			}
			// The lower bound is clamped to the EloPMin of match data index 1.
			if (MNSpecData.instance.GetArenaMatchData(1).EloPMin > num)
			{
				num = MNSpecData.instance.GetArenaMatchData(1).EloPMin;
			}
			string sqlLobbyFilter = "C0 >= " + num + " AND C0 <= " + num2;
			TypedLobby typedLobby2 = new TypedLobby("LOBBY", LobbyType.SqlLobby);
			print(sqlLobbyFilter);
			PhotonNetwork.JoinRandomRoom(null, _maxPlayer, MatchmakingMode.FillRoom, typedLobby2, sqlLobbyFilter);
		}
		else
		{
			print("JoinRoom() 에서 포톤 연결이 안되있어서 연결 시도");
			PhotonNetwork.GameVersion = gameVersion;
			PhotonNetwork.ConnectUsingSettings();
		}
	}

	public override void OnConnectedToMaster()
	{
		print("OnConnectedToMaster");
		// Joining starts only during an active matching session that still has rounds left, so
		// reconnects after leaving a finished room do not start matching.
		if (_isConnecting && _specArenaMatch.COverTime > _mRepeatCnt)
		{
			_tryCount = 0;
			JoinRoom();
		}
	}

	/// <summary>
	/// Keeps retrying wider joins until _tryCount reaches _tryCountMax, then creates a room with
	/// the player's own MMR. With the initial max of 1, the first failure creates a room; after one
	/// timed-out round, two joins are tried first.
	/// </summary>
	public override void OnJoinRandomFailed(short returnCode, string message)
	{
		if (MNUserData.instance.GetArenaTierIdx() >= MNSpecData.instance._specArenaMatchList.Count)
		{
			// At top tier, CreateRoom replaces the MMR with ARENA_MAX_TIER, so the default of 0 is
			// never used.
			CreateRoom();
		}
		else if (_tryCount >= _tryCountMax)
		{
			CreateRoom(_mmr);
		}
		else
		{
			JoinRoom();
		}
	}

	public override void OnDisconnected(DisconnectCause cause)
	{
		SceneMove();
	}

	/// <summary>
	/// The joining client sees two players here; the room creator sees the same through
	/// OnPlayerEnteredRoom, so both sides reach StartPvp.
	/// </summary>
	public override void OnJoinedRoom()
	{
		print("OnJoinedRoom()");
		if (PhotonNetwork.CurrentRoom.PlayerCount != 1)
		{
			StartPvp();
		}
	}

	public override void OnPlayerEnteredRoom(Player newPlayer)
	{
		print("OnPlayerEnteredRoom()");
		if (PhotonNetwork.CurrentRoom.PlayerCount != 1)
		{
			StartPvp();
		}
	}

	/// <summary>
	/// Mid-battle, the opponent leaving ends the match through the enemy base's GameEnd. On the
	/// result screen, it only tells that screen the opponent is gone.
	/// </summary>
	public override void OnPlayerLeftRoom(Player otherPlayer)
	{
		_playerOut = true;
		_isConnecting = false;
		if (MNBattle.instance != null && !_gameEnd && MNBattle.instance._enemyBaseChar != null)
		{
			MNRes.instance.ShowSimpleAlert(MNSpecData.instance.GetText("arena_023"));
			MNBattle.instance._enemyBaseChar.GameEnd(false, false);
		}
		else if (_gameEnd && CvsArenaResult.instance.gameObject.activeSelf)
		{
			CvsArenaResult.instance.PlayerOut(_playerOut);
		}
	}

	/// <summary>
	/// Positive results mean the given Photon time is still ahead of the local battle clock.
	/// </summary>
	public double GetDistanceTime(double time)
	{
		return time - _syncTime;
	}

	public void OnSpeedModeClose()
	{
		_speedMod = false;
		Time.timeScale = 1f;
		if (CvsBattle.instance != null)
		{
			CvsBattle.instance._goTouchLock.SetActive(false);
		}
	}

	/// <summary>
	/// On pause while still matching (back button and loading screen visible), matching is
	/// cancelled. In an AI battle, the pause time is recorded. As a connected master, master status
	/// is handed to the next player and pending commands are flushed before suspension.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		_pauseStatus = pauseStatus;
		if (pauseStatus)
		{
			if (_btnBackClose.gameObject.activeSelf && _cvsLoading.activeSelf)
			{
				OnClickDis();
			}
			if (MNUserData.instance != null && MNUserData.instance._eArenaMode == eArenaMode.AI)
			{
				_backGroundUnixTime = Util.GetUnixTime();
				print("백그라운드 나감 유닉스 타임 " + _backGroundUnixTime);
			}
			else if (_isConnecting && PhotonNetwork.IsMasterClient)
			{
				ChangeMasterClientifAvailble();
				PhotonNetwork.SendAllOutgoingCommands();
			}
		}
		else
		{
			if (!(MNUserData.instance != null) || MNUserData.instance._eArenaMode != eArenaMode.AI)
			{
				return;
			}
			// On resume in an AI battle, time away beyond BackgroundTimeout returns to the lobby
			// with a timeout alert. Shorter absences run at 3× speed with touch locked, for a
			// tween delay equal to the seconds spent away.
			int num = Util.GetUnixTime() - _backGroundUnixTime;
			if (num > PhotonNetwork.BackgroundTimeout)
			{
				SceneMove(timeOut: true);
			}
			else if (CvsBattle.instance != null)
			{
				CvsBattle.instance._goTouchLock.SetActive(true);
				Time.timeScale = 3f;
				DOTween.Sequence().InsertCallback(num, delegate
				{
					CvsBattle.instance._goTouchLock.SetActive(false);
					Time.timeScale = 1f;
				});
			}
		}
	}

	public void ChangeMasterClientifAvailble()
	{
		if (PhotonNetwork.MasterClient != null)
		{
			PhotonNetwork.SetMasterClient(PhotonNetwork.MasterClient.GetNext());
		}
	}

	/// <summary>
	/// Cancels everything from the back button: timers, the pending AI switch, the Photon
	/// connection and the UI.
	/// </summary>
	public void OnClickDis()
	{
		_matchAllTime = -1f;
		_serverSendMatchTime = -1f;
		_serverSendMatchTimeTemp = -1f;
		DOTween.Kill("Arena_Ai_Delay");
		DisConnect();
		ResetData();
		_cvsPing.SetActive(false);
		_cvsLoading.SetActive(false);
	}

	/// <summary>
	/// Sends CC data only in Player mode and not during catch-up, as event 6 cached in the room.
	/// OnCallBack_HitCC reads the array as rNo, ccNo, time, time2, type, stun type, value, value2,
	/// Photon time, team and a Vector3.
	/// </summary>
	public void Send_HitCC(object[] content)
	{
		if (MNUserData.instance._eArenaMode == eArenaMode.Player && !(Time.timeScale == instance._pvpTimeScale))
		{
			int eventCode = 6;
			object[] eventContent = content;
			RaiseEventOptions raiseEventOptions = new RaiseEventOptions
			{
				CachingOption = EventCaching.AddToRoomCache
			};
			PhotonNetwork.RaiseEvent((byte)eventCode, eventContent, raiseEventOptions, SendOptions.SendReliable);
		}
	}

	public void OnCallBack_HitCC(object obj)
	{
		object[] array = (object[])obj;
		CCData cCData = new CCData();
		cCData._ccNo = (int)array[1];
		cCData._time = (float)array[2];
		cCData._time2 = (float)array[3];
		cCData._type = (eCCType)array[4];
		cCData._stunType = (eStunType)array[5];
		cCData._value = (float)array[6];
		cCData._value2 = (float)array[7];
		cCData.ccRno = (int)array[0];
		cCData.photonTime = (double)array[8];
		cCData.pvpEventType = ePvpEventType.CCSkill;
		cCData.teamType = (eTeamType)(int)array[9];
		cCData._vec3Value = (Vector3)array[10];
		// Events stamped ahead of the local clock wait in _pvpEventList.
		if (_syncTime < cCData.photonTime)
		{
			_pvpEventList.Add(cCData);
			return;
		}
		List<CharCharacter> unitList = MNBattle.instance.GetUnitList(cCData.teamType);
		for (int i = 0; i < unitList.Count; i++)
		{
			// Applies the CC only to the first unit with a matching rNo that has a CC component;
			// if none exists, the event is dropped.
			if (unitList[i]._rNo == cCData.ccRno && unitList[i]._ccSkill != null)
			{
				unitList[i]._ccSkill.AddCC(cCData, pvp: true);
				break;
			}
		}
	}

	/// <summary>
	/// Event 2 payload: damage, critical flag, target rNo, send time and team as an int, matching
	/// what DamageData.ReplaceObject reads.
	/// </summary>
	public void SendHitDamageChar(int damage, bool critical, int rNo, eTeamType teamType)
	{
		if (MNUserData.instance._eArenaMode == eArenaMode.Player && !(Time.timeScale == instance._pvpTimeScale))
		{
			int eventCode = 2;
			object[] customEventContent = new object[5]
			{
				damage,
				critical,
				rNo,
				PhotonNetwork.Time,
				(int)teamType
			};
			RaiseEventOptions raiseEventOptions = new RaiseEventOptions
			{
				CachingOption = EventCaching.AddToRoomCache
			};
			PhotonNetwork.RaiseEvent((byte)eventCode, customEventContent, raiseEventOptions, SendOptions.SendReliable);
		}
	}

	public void OnCallBack_HitDamageChar(object obj, int cnt = 0)
	{
		DamageData damageData = new DamageData();
		damageData.ReplaceObject(obj);
		if (_syncTime < damageData.photonTime)
		{
			_pvpEventList.Add(damageData);
			return;
		}
		bool flag = false;
		List<CharCharacter> unitList = MNBattle.instance.GetUnitList(damageData.teamType);
		for (int i = 0; i < unitList.Count; i++)
		{
			if (unitList[i]._rNo == damageData.rNo)
			{
				flag = true;
				unitList[i].HitDamage(damageData.damage, damageData.critical, default(Color), pvp: true);
				break;
			}
		}
		// If the target unit is not in the list yet, the event is retried every 0.1 s, up to 10
		// more times, then dropped.
		if (!flag && cnt < 10)
		{
			DOTween.Sequence().InsertCallback(0.1f, delegate
			{
				OnCallBack_HitDamageChar(obj, cnt + 1);
			});
		}
	}

	/// <summary>
	/// Event 5 payload: heal amount, target rNo, send time and team.
	/// </summary>
	public void Send_HitHeal(int heal, int rNo, eTeamType teamType)
	{
		if (MNUserData.instance._eArenaMode == eArenaMode.Player && !(Time.timeScale == instance._pvpTimeScale))
		{
			int eventCode = 5;
			object[] customEventContent = new object[4]
			{
				heal,
				rNo,
				PhotonNetwork.Time,
				(int)teamType
			};
			RaiseEventOptions raiseEventOptions = new RaiseEventOptions
			{
				CachingOption = EventCaching.AddToRoomCache
			};
			PhotonNetwork.RaiseEvent((byte)eventCode, customEventContent, raiseEventOptions, SendOptions.SendReliable);
		}
	}

	public void OnCallBack_HitHeal(object obj, int cnt = 0)
	{
		HealData healData = new HealData();
		healData.ReplaceObject(obj);
		if (_syncTime < healData.photonTime)
		{
			_pvpEventList.Add(healData);
			return;
		}
		bool flag = false;
		List<CharCharacter> unitList = MNBattle.instance.GetUnitList(healData.teamType);
		for (int i = 0; i < unitList.Count; i++)
		{
			if (unitList[i]._rNo == healData.rNo)
			{
				unitList[i].BeHeal2(healData.heal, pvp: true);
				flag = true;
				break;
			}
		}
		// Heals get only 3 retries at 0.1 s intervals.
		if (!flag && cnt < 3)
		{
			DOTween.Sequence().InsertCallback(0.1f, delegate
			{
				OnCallBack_HitHeal(obj, cnt + 1);
			});
		}
	}

	/// <summary>
	/// Summon event 0 is sent only in a PvP in-game type. The payload is star, level, card type,
	/// rNo, send time and position.
	/// </summary>
	public void InstantiateChar(CardBasic cardData, int rNo, Vector3 pos)
	{
		if (MNUserData.instance._eArenaMode == eArenaMode.Player && !(Time.timeScale == instance._pvpTimeScale) && MNUserData.instance.InGameType == eInGameType.PvP)
		{
			int eventCode = 0;
			object[] customEventContent = new object[6]
			{
				cardData.star,
				cardData.lv,
				(int)cardData.eCard,
				rNo,
				PhotonNetwork.Time,
				pos
			};
			RaiseEventOptions raiseEventOptions = new RaiseEventOptions
			{
				CachingOption = EventCaching.AddToRoomCache
			};
			PhotonNetwork.RaiseEvent((byte)eventCode, customEventContent, raiseEventOptions, SendOptions.SendReliable);
		}
	}

	public void OnCallBackInstantiateChar(object obj)
	{
		SummonData summonData = new SummonData();
		summonData.ReplaceObject(obj);
		if (_syncTime < summonData.photonTime)
		{
			_pvpEventList.Add(summonData);
		}
		else
		{
			// The opponent's summon is created locally as an enemy unit, with its original Photon
			// timestamp passed along.
			MNBattle.instance.CreateStageEnemy(summonData.star, summonData.lv, summonData.eCardType, summonData.rNo, summonData.photonTime, summonData.pos);
		}
	}

	/// <summary>
	/// Sends this player's general, level, profile, nickname, cauid and pvpScore. Only the master
	/// includes a start time 10 s ahead; the other side sends -1.
	/// </summary>
	public void Send_InitData()
	{
		if (MNUserData.instance._eArenaMode == eArenaMode.Player)
		{
			int general_idx = MNUserData.instance.GetUserDeckData().general_idx;
			double num = -1.0;
			if (PhotonNetwork.IsMasterClient)
			{
				_readyTime = PhotonNetwork.Time + 10.0;
				_readyTimeTemp = _readyTime;
			}
			if (PhotonNetwork.IsMasterClient)
			{
				num = PhotonNetwork.Time + 10.0;
			}
			int eventCode = 3;
			object[] customEventContent = new object[7]
			{
				general_idx,
				MNUserData.instance.GetUserCardData(general_idx).level,
				num,
				MNUserData.instance.profile_img,
				MNUserData.instance.nickname,
				MNUserData.instance.cauid,
				MNUserData.instance.pvpScore
			};
			RaiseEventOptions raiseEventOptions = new RaiseEventOptions
			{
				CachingOption = EventCaching.AddToRoomCache
			};
			PhotonNetwork.RaiseEvent((byte)eventCode, customEventContent, raiseEventOptions, SendOptions.SendReliable);
		}
	}

	public void OnCallBack_InitData(object obj)
	{
		object[] array = (object[])obj;
		MNUserData.instance._enemyUserBaseIdx = (int)array[0];
		MNUserData.instance._enemyUserBaseLv = (int)array[1];
		MNUserData.instance._enemyUserProfile = (int)array[3];
		MNUserData.instance._enemyUserNick = (string)array[4];
		MNUserData.instance._enemyCauid = (int)array[5];
		MNUserData.instance._enemyScore = (int)array[6];
		// A -1 start time comes from the non-master and is ignored, so both clients keep the
		// master's _readyTime.
		if ((double)array[2] != -1.0)
		{
			_readyTime = (double)array[2];
			_readyTimeTemp = _readyTime;
		}
		// UpdateTime starts the battle once this scene has loaded and _readyTime is reached.
		MNScene.instance.LoadScene("Stage");
	}

	public void Send_HeroSkill()
	{
		if (MNUserData.instance._eArenaMode == eArenaMode.Player && !(Time.timeScale == instance._pvpTimeScale) && MNUserData.instance.InGameType == eInGameType.PvP)
		{
			int eventCode = 7;
			object[] customEventContent = new object[1]
			{
				PhotonNetwork.Time
			};
			RaiseEventOptions raiseEventOptions = new RaiseEventOptions
			{
				CachingOption = EventCaching.AddToRoomCache
			};
			PhotonNetwork.RaiseEvent((byte)eventCode, customEventContent, raiseEventOptions, SendOptions.SendReliable);
		}
	}

	public void OnCallBack_HeroSkill(object obj)
	{
		HeroSkillData heroSkillData = new HeroSkillData();
		heroSkillData.ReplaceObject(obj);
		if (_syncTime < heroSkillData.photonTime)
		{
			_pvpEventList.Add(heroSkillData);
		}
		else
		{
			MNBattle.instance._enemyBaseChar.OnHeroSkill();
		}
	}

	public void Send_PlayerPause(bool active)
	{
	}

	public void OnCallBack_PlayerPause(object obj)
	{
	}

	public void Send_ReMatch()
	{
		if (MNUserData.instance._eArenaMode == eArenaMode.Player)
		{
			int eventCode = 9;
			object[] customEventContent = new object[1]
			{
				PhotonNetwork.Time
			};
			RaiseEventOptions raiseEventOptions = new RaiseEventOptions
			{
				CachingOption = EventCaching.AddToRoomCache
			};
			PhotonNetwork.RaiseEvent((byte)eventCode, customEventContent, raiseEventOptions, SendOptions.SendReliable);
		}
	}

	/// <summary>
	/// Marks that the opponent asked for a rematch and shows that on the result screen if it
	/// exists.
	/// </summary>
	public void OnCallBack_ReMatch(object obj)
	{
		_playerReMatch = true;
		if (CvsArenaResult.instance != null)
		{
			CvsArenaResult.instance._goEnemyReplay.SetActive(true);
			CvsArenaResult.instance.ReTry();
		}
	}

	/// <summary>
	/// Event 10 sends this side's view: own match score, own pvpScore, enemy match score and enemy
	/// pvpScore.
	/// </summary>
	public void Send_Result()
	{
		if (MNUserData.instance._eArenaMode == eArenaMode.Player)
		{
			int eventCode = 10;
			object[] customEventContent = new object[5]
			{
				_myScore,
				MNUserData.instance.pvpScore,
				_enemyScore,
				MNUserData.instance._enemyScore,
				PhotonNetwork.Time
			};
			RaiseEventOptions raiseEventOptions = new RaiseEventOptions
			{
				CachingOption = EventCaching.AddToRoomCache
			};
			PhotonNetwork.RaiseEvent((byte)eventCode, customEventContent, raiseEventOptions, SendOptions.SendReliable);
		}
	}

	public void OnCallBack_Result(object obj)
	{
		// The receiver swaps perspective, so the sender's _myScore becomes the receiver's
		// _enemyScore and the sender's enemy pvpScore becomes this player's pvpScore.
		object[] array = (object[])obj;
		_enemyScore = (int)array[0];
		MNUserData.instance._enemyScore = (int)array[1];
		_myScore = (int)array[2];
		MNUserData.instance.pvpScore = (int)array[3];
	}

	public void Send_Emoji(int emojiIdx)
	{
		if (MNUserData.instance._eArenaMode == eArenaMode.Player)
		{
			int eventCode = 13;
			int eventContent = emojiIdx;
			RaiseEventOptions raiseEventOptions = new RaiseEventOptions
			{
				CachingOption = EventCaching.AddToRoomCache
			};
			// The emoji index is sent as a bare int, not an array, which is what OnCallBack_Emoj
			// casts.
			PhotonNetwork.RaiseEvent((byte)eventCode, eventContent, raiseEventOptions, SendOptions.SendReliable);
		}
	}

	public void OnCallBack_Emoj(object obj)
	{
		if (CvsBattle.instance != null)
		{
			CvsBattle.instance.ShowEnemyEmojiIcon((int)obj);
		}
	}

	public void Send_VayneSkelSummon(int rNo, eTeamType teamType)
	{
		if (MNUserData.instance._eArenaMode == eArenaMode.Player)
		{
			int eventCode = 12;
			object[] customEventContent = new object[3]
			{
				rNo,
				PhotonNetwork.Time,
				(int)teamType
			};
			RaiseEventOptions raiseEventOptions = new RaiseEventOptions
			{
				CachingOption = EventCaching.AddToRoomCache
			};
			PhotonNetwork.RaiseEvent((byte)eventCode, customEventContent, raiseEventOptions, SendOptions.SendReliable);
		}
	}

	/// <summary>
	/// Finds the summoner by rNo and makes its CharVayneZeolite component summon a skeleton,
	/// retrying up to 10 times at 0.1 s while the unit is missing.
	/// </summary>
	public void OnCallBack_VayneSkelSummon(object obj, int cnt = 0)
	{
		VayneSummonData vayneSummonData = new VayneSummonData();
		vayneSummonData.ReplaceObject(obj);
		if (_syncTime < vayneSummonData.photonTime)
		{
			_pvpEventList.Add(vayneSummonData);
			return;
		}
		bool flag = false;
		List<CharCharacter> unitList = MNBattle.instance.GetUnitList(vayneSummonData.teamType);
		for (int i = 0; i < unitList.Count; i++)
		{
			if (unitList[i]._rNo == vayneSummonData.rNo)
			{
				unitList[i].GetComponent<CharVayneZeolite>().SummonSkeleton(pvp: true);
				flag = true;
				break;
			}
		}
		if (!flag && cnt < 10)
		{
			DOTween.Sequence().InsertCallback(0.1f, delegate
			{
				OnCallBack_VayneSkelSummon(obj, cnt + 1);
			});
		}
	}

	public void CallBackResult(int myScore, int toScore, int totalScore)
	{
		_myScore = myScore;
		_enemyScore = toScore;
		MNUserData.instance._enemyScore = totalScore;
	}

	/// <summary>
	/// Routes event codes to their handlers: 0 summon, 2 damage, 3 init, 5 heal, 6 CC, 7 hero
	/// skill, 8 pause, 9 rematch, 10 result, 12 skeleton summon, 13 emoji. Any other code is
	/// ignored.
	/// </summary>
	public void OnEvent(EventData photonEvent)
	{
		switch (photonEvent.Code)
		{
		case 0:
			OnCallBackInstantiateChar(photonEvent.CustomData);
			break;
		case 2:
			OnCallBack_HitDamageChar(photonEvent.CustomData);
			break;
		case 3:
			OnCallBack_InitData(photonEvent.CustomData);
			break;
		case 5:
			OnCallBack_HitHeal(photonEvent.CustomData);
			break;
		case 6:
			OnCallBack_HitCC(photonEvent.CustomData);
			break;
		case 7:
			OnCallBack_HeroSkill(photonEvent.CustomData);
			break;
		case 8:
			OnCallBack_PlayerPause(photonEvent.CustomData);
			break;
		case 9:
			OnCallBack_ReMatch(photonEvent.CustomData);
			break;
		case 10:
			OnCallBack_Result(photonEvent.CustomData);
			break;
		case 12:
			OnCallBack_VayneSkelSummon(photonEvent.CustomData);
			break;
		case 13:
			OnCallBack_Emoj(photonEvent.CustomData);
			break;
		}
	}
}
