/*
 * Persistent root that, on its first Awake, records data paths under persistentDataPath,
 * instantiates each manager prefab as its child and applies saved vibration, frame rate, sound and
 * music options. A second Manger destroys itself at once, so this setup runs once;
 * MGSound.instance is used after the prefabs are created.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Manger : MonoBehaviour
{
    public static Manger instance = null;
    public Transform cvsGroupTs = null;

    public Camera uiCamera = null;
    
    //초기 로딩 시 미리 인스턴스 생성
    public GameObject[] _managerPrefab;

    public string pathSpecLocalized;
    public string pathSpecData;

    void Awake()
    {
        if (instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            // pathSpecLocalized names a file, while pathSpecData is only the folder, ending in a
            // slash, for callers to append file names.
            pathSpecLocalized = Application.persistentDataPath + "/" + "SpecLocalized.xml";
            pathSpecData = Application.persistentDataPath + "/";

            for (int i = 0; i < _managerPrefab.Length; i++)
            {
                Debug.LogWarning("_managerPrefab : " + _managerPrefab[i].name);

                GameObject manager = Instantiate(_managerPrefab[i]);
                manager.transform.SetParent(transform);
                manager.transform.localPosition = new Vector3(0, 0, 0);
            }

            // Vibration defaults to on: a missing key reads as 1, which is written back so the
            // stored value exists.
            Util.bHapticOnOff = false;
            if (PlayerPrefEx.getInt(eLocalData.OptionVibrate.ToString(), 1) == 1)
            {
                PlayerPrefEx.setInt(eLocalData.OptionVibrate.ToString(), 1);
                Util.bHapticOnOff = true;
            }

            // Battery option 0, the default, gives 60 fps; any other value gives 45.
            if (PlayerPrefEx.getInt(eLocalData.OptionBaterry.ToString(), 0) == 0)
            {
                PlayerPrefEx.setInt(eLocalData.OptionBaterry.ToString(), 0);

                Application.targetFrameRate = 60;
            }
            else
            {
                Application.targetFrameRate = 45;
            }

            // Sound and music default to on; only a stored 0 turns them off, and an on value is
            // written back.
            int isSoundOn = PlayerPrefEx.getInt(eLocalData.OptionSound.ToString(), 1);
            if (isSoundOn == 0)
            {
                MGSound.instance.EffActive(false);
            }
            else
            {
                PlayerPrefEx.setInt(eLocalData.OptionSound.ToString(), 1);
                MGSound.instance.EffActive(true);
            }

            int isMusicOn = PlayerPrefEx.getInt(eLocalData.OptionBgm.ToString(), 1);
            if (isMusicOn == 0)
            {
                MGSound.instance.BgmActive(false);
            }
            else
            {
                PlayerPrefEx.setInt(eLocalData.OptionBgm.ToString(), 1);
                MGSound.instance.BgmActive(true);
            }
        }
    }

    public void DestroyMe()
    {
        DestroyImmediate(gameObject, true);
    }
}
