/*
 * Holds a page background's cell list, tier parents, overlays and master slots, which
 * CharacteristicManager fills and reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class CharateristicBg : MonoBehaviour
{
    public int slotidx;
    public List<GameObject> cell = new List<GameObject>();
    public int AttributePoint;
    public GameObject[] OverlayObj;
    public GameObject[] LevelType;
    public GameObject[] MasterObj;
    public Text[] txtMastPoint;
}
