using System.Collections.Generic;
using System.Linq;
using BoxCollider;
using Microsoft.Xna.Framework;

namespace Blockhead
{
    /// <summary>
    /// Grid description for enemy pathfinding: its size, the start and end cells, and the blocked
    /// cells.
    /// </summary>
    public class MapData
    {
        public int NumberRows;      // The total number of rows in our game grid.
        public int NumberColumns;   // The total number of columns in our game grid.
        public Point Start;         // The node from which searches will begin.
        public Point End;           // The node searches will end at.

        /// <summary>
        /// Cells that cannot be entered. The list passed to the constructor is stored by reference.
        /// </summary>
        public List<Point> Barriers;

        /// <summary>
        /// Leaves Barriers null and every number at zero.
        /// </summary>
        public MapData()
        {
        }

        public MapData(int columns, int rows, Point startPosition, Point endPosition, List<Point> barriersList)
        {
            this.NumberColumns = columns;
            this.NumberRows = rows;
            this.Start = startPosition;
            this.End = endPosition;
            this.Barriers = barriersList;
        }
    }
}
