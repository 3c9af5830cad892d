using UnityEngine;
using System.Net.NetworkInformation;

public static class NetworkEntityData
{
	//게임 시작시 서버리스트 스케쥴링 진행해서 바뀔 수 있음.
	public const int NETWORK_TIMEOUT_SECOND = 15;
	/// <summary>
	/// Empty until IRVManager.Awake picks either the dev or the live URL.
	/// </summary>
	public static string ServerURL = "";
	public static string DevServerURL = "http://dev.gameserver.example/api.php"; // Test
	public static string LiveServerURL = "https://live.gameserver.example/api.php"; // Live (Cdn 서버)

	public static string AndroidStoreURL = "https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_NAME";
	public static string appStoreURL = "https://itunes.apple.com/app/YOUR_IOS_APP_ID";
	public static string ZenDeskURL = "https://helpdesk.example/hc/en-us/requests/new";

	public static string UserDeviceID = "";
	public static string UserDeviceOS = "unknown"; //ios, android
	public static string AdvertisingID = "";
	public static string ContryCode = ""; // US
	public static string GameVersion = ""; // 2.13.1 app버전 2.13.1
	public static string NoticeVersion = "100"; // 공지사항 0.00 (공지사항 글작성할 때마다 1씩 추가됨)
	public static int NoticeCheckTodayShow = 0;//서버에서만 사용
	public static string iOSAppId = "YOUR_IOS_APP_ID";
}
