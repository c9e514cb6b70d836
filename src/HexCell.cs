using UnityEngine;

/// <summary>
/// One cell of the field. What it does to the fox comes from its features, the cell components
/// beside it (NormalCell, JumpCell, BoostCell...).
/// </summary>
public class HexCell : MonoBehaviour
{
    // Height step of the cell; the fox only steps up or down a little.
    public float cellLevel;
    public bool active = true;
    public GameObject bonusPrefab;

    [SerializeField]
    private bool hasBonus;

    private GameObject bonus;

    void Start()
    {
        if (hasBonus)
        {
            bonus = Instantiate(bonusPrefab, transform.position + new Vector3(0, 0.7f, 0), Quaternion.identity);
            bonus.transform.parent = transform;
        }
    }

    public bool HasFeature<T>() where T : Component
    {
        return GetComponent<T>() != null;
    }

    /// <summary>
    /// A taken drop is hidden until a restart or a revive puts it back.
    /// </summary>
    public bool BonusTaken
    {
        get { return bonus != null && !bonus.activeSelf; }
        set
        {
            if (bonus != null)
                bonus.SetActive(!value);
        }
    }

    /// <summary>
    /// The fox has just arrived on this cell.
    /// </summary>
    public void CellReached(Gameplay gameplay)
    {
        Character character = gameplay.character;
        if (bonus != null && !BonusTaken)
        {
            BonusTaken = true;
            gameplay.gold++;
            character.InstantiateBonusPS(transform.position);
        }
        if (HasFeature<ReviveCell>())
            character.InstantiateRevivePS(transform.position);
        if (HasFeature<RotateCell>())
        {
            if (GetComponent<RotateCell>().clockwise)
                character.Rotate240();
            else
                character.Rotate120();
        }
        if (HasFeature<BoostCell>())
        {
            character.Boost();
            // The fox keeps the trail it has; a second one is not needed.
            GameObject trail = Instantiate(GetComponent<BoostCell>().trailPrefab);
            if (!character.SetBoostPS(ref trail))
                Destroy(trail);
        }
        if (HasFeature<SlowCell>())
            character.Slow();
    }
}
