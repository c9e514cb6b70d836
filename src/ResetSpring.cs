/*
 * Clears the TakeOff bool on the nearest Animator here or above.
 */
using UnityEngine;

public class ResetSpring : MonoBehaviour
{
  public void ResetAnimState()
  {
    GetComponentInParent<Animator>().SetBool("TakeOff", false);
  }
}
