using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Options button that shows the chosen language by its flag.
/// </summary>
public class LanguageSwitcher : MonoBehaviour {
  [SerializeField]
  private Image image;
  // One flag per language index, 0 to 9.
  [SerializeField]
  private Sprite[] flags;

  public void SetLanguage(int language) {
    image.sprite = flags[language];
  }
}
