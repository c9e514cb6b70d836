/*
 * Blends three shader colours on a set of materials from colorFrom to colorTo as the character
 * travels, driven by distance covered rather than time. Start records each material's original
 * colours and the character's position. Update adds each frame's travel and gives every material
 * the same blended colours. Restart and OnDestroy write the recorded colours back.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialColorSwitcher : MonoBehaviour {
  [SerializeField]
  private List<Material> matList;
  [SerializeField]
  private List<Color> colorFrom;
  [SerializeField]
  private List<Color> colorTo;
  [SerializeField]
  private Character character;
  private Dictionary<Material, Color> initialColorMid = new Dictionary<Material, Color>();
  private Dictionary<Material, Color> initialColorShadow = new Dictionary<Material, Color>();
  private Dictionary<Material, Color> initialColorLight = new Dictionary<Material, Color>();
  /// <summary>
  /// Distance the character has travelled since Start or Restart, in world units.
  /// </summary>
  private float time;
  private Vector3 prevPos;
  [SerializeField]
  private float lerpTime = 10f;

  void Start() {
    time = 0;
    prevPos = character.transform.position;
    // Each material's own colours, for Restart and OnDestroy to put back.
    foreach (var m in matList) {
      initialColorShadow[m] = m.GetColor("_ColorMain");
      initialColorMid[m] = m.GetColor("_MidColor");
      initialColorLight[m] = m.GetColor("_SpecColor");
    }
  }

  public void Restart() {
    time = 0;
    foreach (var m in matList) {
      m.SetColor("_ColorMain", initialColorShadow[m]);
      m.SetColor("_MidColor", initialColorMid[m]);
      m.SetColor("_SpecColor", initialColorLight[m]);
    }
    prevPos = character.transform.position;
  }

  void Update() {
    Vector3 movement = character.transform.position - prevPos;
    prevPos = character.transform.position;
    time += movement.magnitude;
    foreach (var m in matList) {
      // Index 0 of colorFrom and colorTo drives _ColorMain, 1 drives _MidColor and 2 drives
      // _SpecColor; at 4 units with lerpTime 10, k is 0.4 and each channel sits 40% of the way.
      // The three-argument Color sets alpha to 1.
      float k = Mathf.Clamp01(time / lerpTime);
      Color c = new Color(Mathf.Lerp(colorFrom[0].r, colorTo[0].r, k), Mathf.Lerp(colorFrom[0].g, colorTo[0].g, k), Mathf.Lerp(colorFrom[0].b, colorTo[0].b, k));
      m.SetColor("_ColorMain", c);
      Color c1 = new Color(Mathf.Lerp(colorFrom[1].r, colorTo[1].r, k), Mathf.Lerp(colorFrom[1].g, colorTo[1].g, k), Mathf.Lerp(colorFrom[1].b, colorTo[1].b, k));
      m.SetColor("_MidColor", c1);
      Color c2 = new Color(Mathf.Lerp(colorFrom[2].r, colorTo[2].r, k), Mathf.Lerp(colorFrom[2].g, colorTo[2].g, k), Mathf.Lerp(colorFrom[2].b, colorTo[2].b, k));
      m.SetColor("_SpecColor", c2);
    }
  }
  /// <summary>
  /// Colours set through these Material references stay on them after this component is gone, so
  /// the recorded originals are written back.
  /// </summary>
  void OnDestroy() {
    foreach (var m in matList) {
      m.SetColor("_ColorMain", initialColorShadow[m]);
      m.SetColor("_MidColor", initialColorMid[m]);
      m.SetColor("_SpecColor", initialColorLight[m]);
    }
  }
}
