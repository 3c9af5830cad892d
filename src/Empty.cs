using UnityEngine;
/// <summary>
/// Placeholder behaviour; Start and Update do nothing.
/// </summary>
public class Empty : MonoBehaviour
{
	void Start ()
    {
       
	}

	// Update is called once per frame
	void Update ()
    {
	}
}
