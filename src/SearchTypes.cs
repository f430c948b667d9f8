/*
 * Lists the path search methods and the outcomes a search reports.
 */
namespace Blockhead
{
    public enum SearchMethod
    {
        BreadthFirst, BestFirst, AStar, Max
    }

    public enum SearchStatus { Stopped, Searching, NoPath, PathFound }
}
