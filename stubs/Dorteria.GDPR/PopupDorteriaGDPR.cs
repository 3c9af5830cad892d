// Stand-in for the publisher's own GDPR consent module (Dorteria.GDPR.PopupDorteriaGDPR), which is
// not among the project's files; written from its callers (UILogo.GoTitle and
// IRVManager.CheckCurrentNetStatus start it on the CheckLogo scene, PopupGuestMode.2.cs tears it
// down with the other persistent managers before reloading CheckLogo, so it is an object of the
// CheckLogo scene, kept across scenes). It is the start's consent
// step: InitGDPR asks for consent once, shows a popup with an Agree button, keeps the answer in
// PlayerPrefs, and then the start goes on to the Intro scene. With consent already kept, InitGDPR
// goes on to Intro at once. Only the first InitGDPR of a CheckLogo visit counts (both callers call
// it).
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Dorteria.GDPR
{
    public class PopupDorteriaGDPR : MonoBehaviour
    {
        public const string ConsentKey = "DorteriaGDPRConsent";
        public const string NextScene = "Intro";

        private GameObject _popup;
        private bool _started;

        /// <summary>
        /// The one consent module, an object of the CheckLogo scene kept across scenes; null until
        /// that scene has made it, and again once it is destroyed.
        /// </summary>
        public static PopupDorteriaGDPR Instance { get; private set; }

        void Awake()
        {
            if (Instance != null && Instance != this)
            {
                DestroyImmediate(gameObject);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        void OnDestroy()
        {
            if (Instance != this) return;
            SceneManager.sceneLoaded -= OnSceneLoaded;
            Instance = null;
        }

        /// <summary>Starts the consent step: the popup, or Intro straight away when consent is kept.</summary>
        public void InitGDPR()
        {
            if (_started) return;
            _started = true;

            if (PlayerPrefs.GetInt(ConsentKey, 0) == 1)
            {
                GoOn();
                return;
            }
            ShowPopup();
        }

        /// <summary>The popup's Agree button: keeps the consent and goes on.</summary>
        public void OnClickAgree()
        {
            PlayerPrefs.SetInt(ConsentKey, 1);
            if (_popup != null) _popup.SetActive(false);
            GoOn();
        }

        public void DestroyMe()
        {
            DestroyImmediate(gameObject, true);
        }

        private void ShowPopup()
        {
            if (_popup == null)
            {
                _popup = new GameObject("Popup");
                _popup.transform.SetParent(transform, false);
                _popup.AddComponent<Canvas>();

                GameObject message = new GameObject("TxtConsent");
                message.transform.SetParent(_popup.transform, false);
                message.AddComponent<Text>().text =
                    "We use your data to run the game and to measure its use. Press Agree to accept and go on.";

                GameObject agree = new GameObject("BtnAgree");
                agree.transform.SetParent(_popup.transform, false);
                agree.AddComponent<Button>().onClick.AddListener(OnClickAgree);
            }
            _popup.SetActive(true);
        }

        private void GoOn()
        {
            SceneManager.LoadScene(NextScene);
        }

        // A new visit of CheckLogo (a restart) asks again from the start.
        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == "CheckLogo") _started = false;
        }
    }
}
