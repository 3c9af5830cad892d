/*
 * Fills an item's optional child texts, layered images, spawned prefab and click handler from a
 * ModuleItemSetterData. Awake finds each child by a fixed name and keeps the reference only when
 * that child exists, so Refresh touches just the parts this item's hierarchy has. Refresh must
 * come after Awake, since it reads the fields Awake fills, and it keeps the data it was given.
 * Subclasses extend both methods, calling the base version first and then handling their own
 * children.
 */
using UnityEngine;
using UnityEngine.UI; 
using Firebase;


public partial class ModuleItem : MonoBehaviour
{
    // Children found by name in Awake; any of them may be missing.
    public Image backImage;
    public Image middleBackImage;
    public Image frontImage;
    public Image middleFrontImage;
    public Image boxImage;
    public Text titleText;
    public Text descText;
    public Text valueText;
    public Button button;
    public Transform instanceRoot;

    // The item's own image; its sprite switches to entry 0 ("gold") or 1 ("xp") of the list.
    protected Image _imgIcon;
    /// <summary>
    /// Refresh reads entries 0 and 1 directly, so it must hold at least two sprites whenever those
    /// titles can arrive.
    /// </summary>
    public Sprite[] _sprIconList;

    // Set by ModuleItemSetter: the data last shown, the item's place in the list and the delay
    // step between the items' entrances.
    public ModuleItemSetterData data;
    public int index;
    public float scaleGapTick;

    /// <summary>
    /// The entrance is finished once no tween runs on the item's transform.
    /// </summary>
    public bool FinishedAppearAnimation()
    {
        // IsTweening reports any active tween that targets this transform, so a looping or
        // unrelated transform tween also keeps this false.
        return !DG.Tweening.DOTween.IsTweening(transform);
    }

    /// <summary>
    /// Virtual so subclasses can look up their own children after calling base; img_Box is hidden
    /// here, so a box only appears once Refresh receives a box sprite.
    /// </summary>
    public virtual void Awake() {
        _imgIcon = this.GetComponent<Image>();
        if (this.GetComponent<Button>() != null) {
            button = this.GetComponent<Button>();
        }
        if(this.transform.Find("DescText") != null) {
            descText = this.transform.Find("DescText").GetComponent<Text>();
        }
        if(this.transform.Find("TitleText") != null) {
            titleText = this.transform.Find("TitleText").GetComponent<Text>();
        }
        if(this.transform.Find("ValueText") != null) {
            valueText = this.transform.Find("ValueText").GetComponent<Text>();
        }
        if(this.transform.Find("FrontImage") != null) {
            frontImage = this.transform.Find("FrontImage").GetComponent<Image>();
        }
        if(this.transform.Find("MiddleFrontImage") != null) {
            middleFrontImage = this.transform.Find("MiddleFrontImage").GetComponent<Image>();
        }
        if(this.transform.Find("MiddleBackImage") != null) {
            middleBackImage = this.transform.Find("MiddleBackImage").GetComponent<Image>();
        }
        if(this.transform.Find("img_Box") != null) {
            boxImage = this.transform.Find("img_Box").GetComponent<Image>();
            boxImage.gameObject.SetActive(false);
        }
        if(this.transform.Find("BackImage") != null) {
            backImage = this.transform.Find("BackImage").GetComponent<Image>();
        }        
        if(this.transform.Find("InstanceRoot") != null) {
            instanceRoot = this.transform.Find("InstanceRoot").transform;
        }        
    } 

    /// <summary>
    /// A part whose field is null is skipped, and a null string or sprite clears that part, except
    /// for the box and the button, which keep their earlier state.
    /// </summary>
    public virtual void Refresh(ModuleItemSetterData data) {
        this.data = data;

        if (titleText != null) {
            if (data.titleStr != null) {
                // The icon only changes when a title text exists; any other title leaves the
                // current icon sprite in place.
                if (data.titleStr == "gold") {
                    _imgIcon.sprite = _sprIconList[0];
                }
                if (data.titleStr == "xp") {
                    _imgIcon.sprite = _sprIconList[1];
                }
                titleText.text = data.titleStr;
            } else {
                titleText.text = string.Empty;
            }
        } 

        if (descText != null) {
            if (data.descStr != null) {
                descText.text = data.descStr;
            } else {
                descText.text = string.Empty;
            }
        }             
        
        if (valueText != null) {
            if (data.valueStr != null) {                
                valueText.text = data.valueStr.ToString();
            } else {
                valueText.text = string.Empty;
            }
        }

        // A null box sprite leaves the box as it was: hidden by Awake or shown by an earlier
        // Refresh.
        if (boxImage != null) {
            if (data.boxSpr != null) {
                boxImage.gameObject.SetActive(true);
                boxImage.sprite = data.boxSpr;
            }
        }     
        
        if (frontImage != null) {
            if(frontImage != null && data.imageFrontSpr != null) {
                frontImage.sprite = data.imageFrontSpr;
                // Full alpha undoes the transparency that the empty branch may have set on an
                // earlier Refresh.
                frontImage.color = new Color(1, 1, 1, 1);                
                // Native size comes first and an explicit size then replaces it: a 64x64 sprite
                // with imageFrontSize (0,0) stays 64x64, and with (100,50) it becomes 100x50.
                frontImage.SetNativeSize();
                if (data.imageFrontSize != Vector2.zero) {
                    frontImage.rectTransform.sizeDelta = data.imageFrontSize;
                }
                // One number gives a uniform scale, so 1.5 becomes (1.5, 1.5, 1.5); the empty
                // branch leaves the scale untouched.
                frontImage.transform.localScale = new Vector3(data.imageFrontScale, data.imageFrontScale, data.imageFrontScale);
            }else{                
                frontImage.sprite = null;
                // Without a sprite the image is made fully transparent rather than disabled, so it
                // keeps its place and size in the layout.
                frontImage.color = new Color(1, 1, 1, 0);
                frontImage.SetNativeSize();
                if (data.imageFrontSize != Vector2.zero) {
                    frontImage.rectTransform.sizeDelta = data.imageFrontSize;
                }
            }
        }

        // The middle-front, middle-back and back layers follow the same steps as the front layer,
        // each with its own sprite, size and scale.
        if (middleFrontImage != null) {
            if(middleFrontImage != null && data.imageMiddleFrontSpr != null) {
                middleFrontImage.sprite = data.imageMiddleFrontSpr;
                middleFrontImage.color = new Color(1, 1, 1, 1);                
                middleFrontImage.SetNativeSize();
                if(data.imageMiddleFrontSize != Vector2.zero) {
                    middleFrontImage.rectTransform.sizeDelta = data.imageMiddleFrontSize;
                }
                middleFrontImage.transform.localScale = new Vector3(data.imageMiddleFrontScale, data.imageMiddleFrontScale, data.imageMiddleFrontScale);
            } else {
                middleFrontImage.sprite = null;
                middleFrontImage.color = new Color(1, 1, 1, 0);
                middleFrontImage.SetNativeSize();
                if(data.imageMiddleFrontSize != Vector2.zero) {
                    middleFrontImage.rectTransform.sizeDelta = data.imageMiddleFrontSize;
                }
            }            
        }

        if (middleBackImage != null) {
            if(middleBackImage != null && data.imageMiddleBackSpr != null) {
                middleBackImage.sprite = data.imageMiddleBackSpr;
                middleBackImage.color = new Color(1, 1, 1, 1);                
                middleBackImage.SetNativeSize();
                if(data.imageMiddleBackSize != Vector2.zero) {
                    middleBackImage.rectTransform.sizeDelta = data.imageMiddleBackSize;
                }
                middleBackImage.transform.localScale = new Vector3(data.imageMiddleBackScale, data.imageMiddleBackScale, data.imageMiddleBackScale);
            } else {
                middleBackImage.sprite = null;
                middleBackImage.color = new Color(1, 1, 1, 0);
                middleBackImage.SetNativeSize();
                if(data.imageMiddleBackSize != Vector2.zero) {
                    middleBackImage.rectTransform.sizeDelta = data.imageMiddleBackSize;
                }
            }
        }

        if (backImage != null) {
            if(backImage != null && data.imageBackSpr != null) {
                backImage.sprite = data.imageBackSpr;
                backImage.color = new Color(1, 1, 1, 1);                
                backImage.SetNativeSize();
                if(data.imageBackSize != Vector2.zero) {
                    backImage.rectTransform.sizeDelta = data.imageBackSize;
                }
                backImage.transform.localScale = new Vector3(data.imageBackScale, data.imageBackScale, data.imageBackScale);
            } else {
                backImage.sprite = null;
                backImage.color = new Color(1, 1, 1, 0);
                backImage.SetNativeSize();
                if(data.imageBackSize != Vector2.zero) {
                    backImage.rectTransform.sizeDelta = data.imageBackSize;
                }
            }
        }
        
        if (instanceRoot != null) {
            // Destroy takes effect at the end of the frame, so childCount stays the same during
            // this loop and every old child is removed.
            if(instanceRoot.childCount > 0) {
                for(int i = 0; i < instanceRoot.childCount; i++) {
                    Destroy(instanceRoot.transform.GetChild(i).gameObject);
                }
            }
            if(data.prefab != null) {
                // The instance is parented after creation, then its local position and scale are
                // reset, so it sits at the root's origin at unit scale whatever its spawn
                // transform was.
                var inst = GameObject.Instantiate(data.prefab);
                inst.transform.SetParent(instanceRoot);
                inst.transform.localPosition = Vector3.zero;
                inst.transform.localScale = Vector3.one;
            }
        }

        if (button != null) {
            // Listeners are replaced only when an action is given; with a null action the handler
            // from an earlier Refresh keeps firing. RemoveAllListeners clears only listeners added
            // in code, so ones set in the inspector stay.
            if (data.action != null) {
                button.onClick.RemoveAllListeners(); 
                button.onClick.AddListener(data.action);
            }
        }
    }
}
