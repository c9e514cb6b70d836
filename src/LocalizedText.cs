/*
 * Fills the sibling Text once at Start with the localized string for key.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour {
  [SerializeField]
  private string key;

  void Start() {
    gameObject.GetComponent<Text>().text = BaseGameManager<LevelGameManager>.GetInstance().GetString(key);
  }

  void Update() {

  }
}
