using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Clock of the energy panel, filled by the progress toward the next energy point.
/// </summary>
public class EnergyClock : MonoBehaviour {
  [SerializeField]
  private Image image;

  public float fillAmount {
    set { image.fillAmount = value; }
  }
}
