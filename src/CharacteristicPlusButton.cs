using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Shared description panel for the selected cell, with plus and minus buttons.
/// </summary>
public class CharacteristicPlusButton : MonoBehaviour
{
    public Button btn;
    public Button Minus;
    public int cellidx;
    public Image _imgicon;
    public Text _txtDescription;
    public GameObject SelectEffect;
    public Text _txtPoint;
    public GameObject _goMasterActiveOn;
    public RectTransform _rtDesc;

    // Start is called before the first frame update
    void Start()
    {
        // On tablets the description is widened by 300 on each side and centered.
        if(Util.IsTablet() == true)
        {
            _rtDesc.SetLeft(-300f);
            _rtDesc.SetRight(-300f);
            _txtDescription.alignment = TextAnchor.MiddleCenter;
        }
    }



    public void ButtonPos(Sprite img, string txt, Vector3 pos,Transform ts,Text pointtxt)
    {
        _imgicon.sprite = img;
        _txtDescription.text = txt;

        _txtPoint.text = pointtxt.text;
        _txtPoint.color = pointtxt.color;
        SelectEffect.transform.SetParent(ts.transform);
        SelectEffect.transform.localPosition = new Vector3(0,0,0);
        SelectEffect.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
        // Shown first: the particles are found only while it is active (it is hidden after a save
        // and when the screen closes). Cleared before playing, so reselecting restarts the effect.
        SelectEffect.SetActive(true);
        SelectEffect.GetComponentInChildren<ParticleSystem>().Clear();
        SelectEffect.GetComponentInChildren<ParticleSystem>().Play();
    }
}
