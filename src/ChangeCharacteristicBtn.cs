/*
 * Holds inspector references to one image object and an array of lock images, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeCharacteristicBtn : MonoBehaviour
{
    public GameObject Img;
    public GameObject[] lockImg;
}
