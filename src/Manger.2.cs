/*
 * Boot object that keeps a single persistent instance. Its Awake may lower the screen resolution,
 * spawns the manager prefabs as its children and applies the stored options for vibration, frame
 * rate, effects and music. The sound steps read MGSound.instance, which must already be set by the
 * time they run.
 */
using UnityEngine;

public partial class Manger : MonoBehaviour
{
    void Awake()
    {
        if(instance)
        {
            DestroyImmediate(gameObject);
            return;
        }

        instance = this; 
        DontDestroyOnLoad(gameObject);

        // Wide screens render at 70 %, so 2400x1080 becomes 1680x756, fullscreen.
        if (Screen.width >= 1700)
        {            
            Screen.SetResolution ((int)(Screen.width * 0.7f), (int)(Screen.height * 0.7f), true);
        }   
        pathSpecLocalized = Application.persistentDataPath + "/SpecLocalized.xml";
        
        for (int ii = 0; ii < _managerPrefab.Length; ii++)
        {
            Debug.LogWarning("_managerPrefab : " + _managerPrefab[ii].name);
            // Instantiate runs each active prefab's Awake at once, before the option steps below.
            GameObject managerPrefab = Instantiate(_managerPrefab[ii]);
            managerPrefab.transform.SetParent(transform);
            managerPrefab.transform.localPosition = new Vector3(0, 0, 0);
        }

        // Each option reads a default when its key is unset and writes the default back, so the
        // key exists afterward. Vibration defaults to on.
        Util.bHapticOnOff = false;
        //-- 진동
        if (PlayerPrefEx.getInt(eLocalData.OptionVibrate.ToString(), 1) == 1)
        {
            PlayerPrefEx.setInt(eLocalData.OptionVibrate.ToString(), 1);
            Util.bHapticOnOff = true;
        }
        //-- 배터리
        if (PlayerPrefEx.getInt(eLocalData.OptionBaterry.ToString(), (int)0) == 0)
        {            
            // The battery option defaults to 0, which runs at 60 fps; any other stored value caps
            // it at 45.
            PlayerPrefEx.setInt(eLocalData.OptionBaterry.ToString(), 0);
            Application.targetFrameRate = 60;
        }
        else
        {
            Application.targetFrameRate = 45;
        }

        //-- 효과음
        if (PlayerPrefEx.getInt(eLocalData.OptionSound.ToString(), 1) == 0)
        {
            // Effects default to on, and music likewise defaults to on below.
            MGSound.instance.EffActive(false);
        }
        else
        {
            PlayerPrefEx.setInt(eLocalData.OptionSound.ToString(), 1);
            MGSound.instance.EffActive(true);
        }

        //-- 배경음
        if (PlayerPrefEx.getInt(eLocalData.OptionBgm.ToString(), (int)1) == 0)
        {
            MGSound.instance.BgmActive(false);
        }
        else
        {
            PlayerPrefEx.setInt(eLocalData.OptionBgm.ToString(), (int)1);
            MGSound.instance.BgmActive(true);
        }
    }

    public void DestroyMe()
    {
        DestroyImmediate(gameObject, true);
    }
}
