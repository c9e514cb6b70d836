using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu background gradient; luminance darkens what it draws: 0 leaves it as drawn, 0.5 (a
/// locked planet) halves its brightness.
/// </summary>
public class GradientMM : MonoBehaviour {
  public float luminance;

  [SerializeField]
  private Graphic graphic;

  // After MainMenu's Update, so the frame shows this frame's value.
  void LateUpdate() {
    graphic.color = Color.Lerp(Color.white, Color.black, luminance);
  }
}
