/*
 * Plain holder pairing an AudioSource with a name and a played flag.
 */
using UnityEngine;
	
public class EffectSource
{
    public AudioSource mySource;
	public string myName;
    public bool bPlayed;
}
