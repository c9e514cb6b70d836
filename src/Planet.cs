using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One planet of the main menu carousel; MainMenu sets its level state, and it shows that state on
/// its own icons.
/// </summary>
public class Planet : MonoBehaviour {
  public bool isLocked;
  public bool clock;
  public bool drop;
  public int percentPassed;
  public bool unlockEnabled;

  [SerializeField]
  private GameObject lockIcon;
  [SerializeField]
  private GameObject clockIcon;
  [SerializeField]
  private GameObject dropIcon;
  [SerializeField]
  private Text percentText;
  [SerializeField]
  private GameObject unlockButton;

  void Update() {
    lockIcon.SetActive(isLocked);
    clockIcon.SetActive(clock);
    dropIcon.SetActive(drop);
    percentText.text = percentPassed.ToString() + "%";
    // The unlock video button, on a locked planet only; MainMenu enables it only while a video is ready.
    unlockButton.SetActive(unlockEnabled && isLocked);
  }
}
