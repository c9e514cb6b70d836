// Stands in for Gamelogic.Grids (a grid package): a point of a flat-topped hex grid.
using System;

namespace Gamelogic.Grids
{
    /// <summary>
    /// Axial point: (0, 1) is north, (1, 0) north-east, (1, -1) south-east. Each RotateN turns a
    /// direction N degrees counter-clockwise seen from above, which is to the left of a mover.
    /// </summary>
    public struct FlatHexPoint : IEquatable<FlatHexPoint>
    {
        public readonly int X, Y;

        public FlatHexPoint(int x, int y) { X = x; Y = y; }

        public FlatHexPoint MoveBy(FlatHexPoint d) => new FlatHexPoint(X + d.X, Y + d.Y);
        public FlatHexPoint Rotate60() => new FlatHexPoint(-Y, X + Y);
        public FlatHexPoint Rotate120() => Rotate60().Rotate60();
        public FlatHexPoint Rotate240() => new FlatHexPoint(-X, -Y).Rotate60();
        public FlatHexPoint Rotate300() => new FlatHexPoint(X + Y, -X);

        public static FlatHexPoint operator *(FlatHexPoint p, int n) => new FlatHexPoint(p.X * n, p.Y * n);
        public static FlatHexPoint operator -(FlatHexPoint a, FlatHexPoint b) => new FlatHexPoint(a.X - b.X, a.Y - b.Y);
        public static bool operator ==(FlatHexPoint a, FlatHexPoint b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(FlatHexPoint a, FlatHexPoint b) => !(a == b);
        public bool Equals(FlatHexPoint o) => this == o;
        public override bool Equals(object o) => o is FlatHexPoint p && this == p;
        public override int GetHashCode() => X * 7919 + Y;
        public override string ToString() => "(" + X + ", " + Y + ")";
    }
}
