using Gamelogic.Grids;
using UnityEngine;

/// <summary>
/// The field: its cells (Block children) by hex point, laid out flat-topped in the field's own
/// space, with neighbours 2 * HexagonRadius apart.
/// </summary>
public class FieldBehavior : MonoBehaviour
{
    // Half the distance between neighbouring cell centres: how far a cell's edge is from its centre.
    public const float HexagonRadius = 1f;
    private const float Sqrt3 = 1.7320508f;

    [SerializeField]
    private Block startCell;

    [SerializeField]
    private Block finishCell;

    public FlatHexGrid<Block> Grid { get; private set; }
    public FlatHexPoint StartCellPoint { get; private set; }
    public FlatHexPoint FinishCellPoint { get; private set; }

    public HexCell this[FlatHexPoint point]
    {
        get
        {
            Block block = Grid[point];
            return block ? block.GetComponent<HexCell>() : null;
        }
    }

    /// <summary>
    /// Where a point's cell lies in the field: (0, 1) is one step along +z, (1, 0) a step along +x
    /// and half a step along +z. So Rotate60 turns a direction to the left.
    /// </summary>
    public static Vector3 PointToLocal(FlatHexPoint point)
    {
        return new Vector3(Sqrt3 * point.X, 0, 2 * point.Y + point.X) * HexagonRadius;
    }

    void Awake()
    {
        Grid = new FlatHexGrid<Block>();
        foreach (Block block in GetComponentsInChildren<Block>())
        {
            Vector3 p = block.transform.localPosition / HexagonRadius;
            int x = Mathf.RoundToInt(p.x / Sqrt3);
            var point = new FlatHexPoint(x, Mathf.RoundToInt((p.z - x) / 2));
            Grid[point] = block;
            if (block == startCell)
                StartCellPoint = point;
            if (block == finishCell)
                FinishCellPoint = point;
        }
    }

    /// <summary>
    /// The landing cell of a jump off a moving-jump cell: the cell that will lie nearest the
    /// landing point once the flight's time is over, each moving cell carried on at its speed.
    /// jumpVector (pointing back from the landing, as Character measures it, from the take-off
    /// point carried on by the start cell's motion) is set to reach that cell, or to zero when no
    /// cell will lie under the landing point.
    /// </summary>
    public FlatHexPoint FindPointAtPosition(Vector3 start, ref Vector3 jumpVector, float time, Vector3 startCellMotion)
    {
        Vector3 from = start + startCellMotion * time;
        Vector3 landing = from - jumpVector;
        FlatHexPoint found = new FlatHexPoint();
        float nearest = float.MaxValue;
        foreach (FlatHexPoint point in Grid.WhereCell(cell => true))
        {
            Transform cell = Grid[point].transform;
            MovingCell moving = cell.GetComponent<MovingCell>();
            Vector3 at = cell.localPosition + (moving ? moving.RealMovingDirection * time : Vector3.zero);
            Vector3 miss = at - landing;
            miss.y = 0;
            if (miss.magnitude < nearest)
            {
                nearest = miss.magnitude;
                found = point;
                jumpVector = from - at;
            }
        }
        if (nearest >= HexagonRadius)
            jumpVector = Vector3.zero;
        jumpVector.y = 0;
        return found;
    }
}
