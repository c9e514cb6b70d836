/*
 * Swaps materials on every renderer under this object: each shared material slot that matches a
 * pair's old material gets that pair's new one, on Start and again on Restart.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialChanger : MonoBehaviour {
  public List<MaterialPair> materialPairs = new List<MaterialPair>();

  [System.Serializable]
  public struct MaterialPair {
    public Material oldMat;
    public Material newMat;
  }

  protected void Start() {
    ChangeMaterials();
  }
  public void Restart() {
    ChangeMaterials();
  }

  public void ChangeMaterials() {
    foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
      Material[] mats = r.sharedMaterials;
      // Pairs are applied in list order, so with A→B and B→C both listed, a slot holding A ends as
      // C.
      for (int i = 0; i < mats.Length; i++)
        foreach (MaterialPair pair in materialPairs)
          if (mats[i] == pair.oldMat) mats[i] = pair.newMat;
      // Assigning the edited array back is what applies the swap.
      r.sharedMaterials = mats;
    }
  }
}
