/*
 * Component whose empty Start adds no behavior of its own.
 */
using UnityEngine;

public class NullScene : MonoBehaviour
{
  void Start()
  {

  }
}
