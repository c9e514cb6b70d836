// Stands in for Gamelogic.Grids (a grid package): the cells and a grid that holds them by point.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gamelogic.Grids
{
    public class TileCell : UnityEngine.MonoBehaviour { }

    /// <summary>The object of one field cell.</summary>
    public class Block : TileCell { }

    public class FlatHexGrid<TCell> where TCell : TileCell
    {
        readonly Dictionary<FlatHexPoint, TCell> cells = new Dictionary<FlatHexPoint, TCell>();

        /// <summary>The cell at the point; null where there is none.</summary>
        public TCell this[FlatHexPoint point]
        {
            get { cells.TryGetValue(point, out TCell cell); return cell; }
            set { cells[point] = value; }
        }

        public bool Contains(FlatHexPoint point) => cells.ContainsKey(point);

        public IEnumerable<FlatHexPoint> WhereCell(Func<TCell, bool> predicate) =>
            cells.Where(c => predicate(c.Value)).Select(c => c.Key);
    }
}
