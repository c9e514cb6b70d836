using UnityEngine;

/// <summary>
/// Sends the fox on to its target cell.
/// </summary>
public class TeleportCell : MonoBehaviour
{
    [SerializeField]
    private HexCell target;

    public HexCell GetTeleportCell()
    {
        return target;
    }
}
