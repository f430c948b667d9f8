/*
 * Checks the NPC path search against a wall standing between an NPC at x = -1000 and a target at x
 * = 1000. Each test builds a wall mesh, a small node graph with two detour nodes at z = 1500, and
 * then drives PathFinder one step at a time until it stops searching. The tests share the graphics
 * device of the "Graphics" collection fixture, and one of them reuses a graph across two searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BoxCollider;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Blockhead.Tests
{
    [Collection("Graphics")]
    public class PathFinderTests
    {
        /// <summary>
        /// The NPC and the target sit 2000 apart on opposite sides of the wall plane, both at
        /// height 100, so the straight segment between them crosses the wall.
        /// </summary>
        private static readonly Vector3 Npc = new Vector3(-1000, 100, 0);
        private static readonly Vector3 Target = new Vector3(1000, 100, 0);

        private readonly GraphicsDevice device;

        public PathFinderTests(GraphicsFixture fixture)
        {
            device = fixture.GraphicsDevice;
        }

        // A wall in the plane x = 0 from z = -halfLength to halfLength, between the NPC and the target.
        private CollisionMesh Wall(float halfLength)
        {
            // The quad rises from y = 0 to 3000, so a segment at height 100 is blocked unless it
            // passes beyond the wall's ends. With Wall(500), the detour segment at z = 1500 clears
            // the wall; with Wall(100000), no segment does.
            return TestMeshes.Mesh(device, TestMeshes.Quad(new Vector3(0, 0, -halfLength), new Vector3(0, 0, halfLength), new Vector3(0, 3000, halfLength), new Vector3(0, 3000, -halfLength)));
        }

        // The nodes at these positions, each linked to those it sees.
        private static List<PathFinder.SearchNode> Graph(CollisionMesh mesh, params Vector3[] positions)
        {
            // Each node's index is its position in the argument list, so the NPC is always node 0.
            List<PathFinder.SearchNode> nodes = positions.Select((p, i) => new PathFinder.SearchNode(p, i, 0, 0)).ToList();
            // Links are found only after every node is in the list, because each node tests its
            // sight lines against the whole list.
            nodes.ForEach(n => n.FindAccessableNodes(nodes, mesh));
            return nodes;
        }

        // Runs the search from the NPC to the player step by step to its end.
        private static PathFinder Search(CollisionMesh mesh, List<PathFinder.SearchNode> nodes, Vector3 player)
        {
            PathFinder finder = new PathFinder { TimeStep = 1 };
            finder.Initialize(nodes, player, mesh);
            // The zero-elapsed update is followed by Reset before the timed steps begin.
            finder.Update(new GameTime(TimeSpan.Zero, TimeSpan.Zero), Npc, player, mesh);
            finder.Reset();
            // The 20-step cap stops a search that never finishes from hanging the test.
            for (int step = 0; step < 20 && finder.IsSearching; step++)
            {
                finder.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1)), Npc, player, mesh);
            }
            return finder;
        }

        [Fact]
        public void FindsPathAroundWall()
        {
            CollisionMesh mesh = Wall(500);

            PathFinder finder = Search(mesh, Graph(mesh, Npc, new Vector3(-1000, 100, 1500), new Vector3(1000, 100, 1500)), Target);

            Assert.Equal(SearchStatus.PathFound, finder.SearchStatus);
            // The player moves on after the search ended; the path found is kept.
            finder.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1)), Npc, Target + new Vector3(0, 0, 300), mesh);
            List<Vector3> path = finder.FinalPath().ToList();
            Assert.Equal(Npc, path.First());
            Assert.Equal(Target, path.Last());
            // The straight line is blocked, so the path needs at least one detour node between its
            // two ends.
            Assert.True(path.Count >= 3);
            for (int i = 1; i < path.Count; i++)
            {
                // Every consecutive pair of path points must have a clear line of sight through
                // the mesh.
                Assert.False(PathFinder.SearchNode.RayIntersectTerrain(path[i - 1], path[i], mesh));
            }
        }

        [Fact]
        public void ASecondSearch_AfterThePlayerMoved_LinksOnlyThePlayersNewPosition()
        {
            CollisionMesh mesh = Wall(500);
            List<PathFinder.SearchNode> nodes = Graph(mesh, Npc, new Vector3(-1000, 100, 1500), new Vector3(1000, 100, 1500));
            Search(mesh, nodes, Target);
            Vector3 moved = Target + new Vector3(0, 0, 300);

            // Reusing the same node list means any links left by the first search are still
            // present.
            PathFinder finder = Search(mesh, nodes, moved);

            Assert.Equal(moved, finder.FinalPath().Last());
            // The player's node carries index 1000. Every link to it must hold the moved position,
            // which shows that no link to the old target remains.
            List<PathFinder.SearchNode> players = nodes.SelectMany(n => n.accessableNodes).Where(n => n.index == 1000).ToList();
            Assert.NotEmpty(players);
            Assert.All(players, n => Assert.Equal(moved, n.Position));
        }

        [Fact]
        public void ReportsNoPathWhenWallBlocksEveryRoute()
        {
            CollisionMesh mesh = Wall(100000);

            PathFinder finder = Search(mesh, Graph(mesh, Npc, new Vector3(-1000, 100, 1500), new Vector3(1000, 100, 1500)), Target);

            Assert.Equal(SearchStatus.NoPath, finder.SearchStatus);
            Assert.Empty(finder.FinalPath());
        }
    }
}
