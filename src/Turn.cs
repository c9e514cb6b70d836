/// <summary>
/// A turn of the fox. Left turns it to its right (Rotate300) and Right to its left (Rotate60), as
/// Character maps the arrows; the 120s are the rotate cell's turns.
/// </summary>
public enum Turn
{
    NoTurn,
    Left,
    Right,
    Left120,
    Right120
}
