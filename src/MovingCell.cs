using UnityEngine;

/// <summary>
/// Moves its cell to and fro about its place: movingDirection is the farthest offset, in the
/// field's space, and speed the pace in radians per second.
/// </summary>
public class MovingCell : MonoBehaviour
{
    [SerializeField]
    private Vector3 movingDirection;

    [SerializeField]
    private float speed = 1f;

    private Vector3 place;
    private float time;

    /// <summary>
    /// The cell's velocity now, per second in the field's space.
    /// </summary>
    public Vector3 RealMovingDirection
    {
        get { return movingDirection * speed * Mathf.Cos(time * speed); }
    }

    void Start()
    {
        place = transform.localPosition;
    }

    void Update()
    {
        time += Time.deltaTime;
        transform.localPosition = place + movingDirection * Mathf.Sin(time * speed);
    }
}
