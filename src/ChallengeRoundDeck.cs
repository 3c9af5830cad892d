/*
 * A component whose Start and Update callbacks have empty bodies.
 */
using UnityEngine;

public class ChallengeRoundDeck : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
