using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Energy bar of the menus: plays its animation, then calls back.
/// </summary>
public class EnergyBar : MonoBehaviour {
  [SerializeField]
  private float playTime = 1f;

  public void Play(Action callback) {
    // Hidden for premium players: nothing to play, so the callback comes at once.
    if (!gameObject.activeInHierarchy) {
      if (callback != null) {
        callback();
      }
      return;
    }
    GetComponent<Animator>().Play("Base Layer.EnergyBar", 0, 0);
    StartCoroutine(CallBack(callback));
  }

  IEnumerator CallBack(Action callback) {
    yield return new WaitForSeconds(playTime);
    if (callback != null) {
      callback();
    }
  }
}
