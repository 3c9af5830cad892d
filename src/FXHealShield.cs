/*
 * Holds references to a looping effect and a damage effect.
 */
using UnityEngine;

public class FXHealShield : MonoBehaviour
{
    public GameObject _goLoop;
    public GameObject _goDamage;
}
