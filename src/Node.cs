using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Blockhead
{
    public class Node
    {
        public Vector3 Position;

        /// <summary>
        /// Nullable, so a node can be created without an index.
        /// </summary>
        public int? Index;

        // This is a list of nodes that are accessable from this node
        public List<Node> accessableNodes;

        public bool isInPath;

        //f value for AStar
        public float Fvalue;

        public Node(Vector3 position, int? index)
        {
            this.Position = position;
            this.Index = index;
        }

        // this function determines the distance between two points if you ignore the height variable
        // useful for rough distance calculations
        public static float XZDistance(Vector3 start, Vector3 end)
        {
            // Height is ignored. For example, from (0,5,0) to (3,100,4) gives 5.
            return (float)(Math.Sqrt(Math.Pow((end.X - start.X), 2) + Math.Pow(end.Z - start.Z, 2)));
        }
    }
}
