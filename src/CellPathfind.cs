/*
 * Keeps a byte grid copy of the MapController blocks and answers path queries over it with a
 * best-first search on four-way neighbours. Init allocates the grid and FullUpdateMap fills it;
 * SetEmpty clears single cells afterwards and raises OnChangeMap. GetPath and
 * GetPathToDigableBlock pass map positions through IVector2, flip y to a positive row index, run
 * FindPath and offset the resulting points by groundMinus. GetPathToDigableBlock chains two
 * searches: a walk through empty cells, then a ring search for a diggable cell and a second
 * FindPath that may cross diggable cells. The open list, kept sorted by AddList, and the PathNode
 * CameFrom links carry the search state back into a list of cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CellPathfind : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake replaces any earlier one.
    /// </summary>
    public static CellPathfind Instance;

    /// <summary>
    /// Raised by SetEmpty only when a cell that was not already empty becomes empty; the argument
    /// holds grid coordinates with a non-negative row.
    /// </summary>
    public static Action<IVector2> OnChangeMap;

    /// <summary>
    /// Subtracted from the y of returned path points: GetPath applies it to every point,
    /// GetPathToDigableBlock to the walking points except the last.
    /// </summary>
    public float groundMinus = 0.3f;

    /// <summary>
    /// Indexed [column, row] with row = -map y. It stays null until Init runs, and SetEmpty is the
    /// only method here that checks for that.
    /// </summary>
    private byte[,] pathfindMap;

    /// <summary>
    /// GetPath and GetPathToDigableBlock have parameters with these names, which hide these fields
    /// inside those methods.
    /// </summary>
    public Vector2 start, end;

    public bool withDig, search;

    private void Awake ()
    {
        CellPathfind.Instance = this;
    }

    public void Init ()
    {
        // The grid holds the map's 52 columns by 90 rows. Cell values are 0 for empty or missing, 1
        // for diggable and 2 for anything else.
        pathfindMap = new byte[MapController.MAP_WIDTH, MapController.MAP_HEIGTH];
        // FullUpdateMap writes into pathfindMap without allocating it, so calling it before Init
        // throws.
        FullUpdateMap();
    }

    public void FullUpdateMap ()
    {
        MapController map = Singleton<MapController>.Instance;

        BlockController newBlock = null;
        for( int i = 0; i < MapController.MAP_WIDTH; i++ )
        {
            for( int j = 0; j < MapController.MAP_HEIGTH; j++ )
            {
                // Grid row j is read from map row -j, so grid cell (3, 5) mirrors map block (3,
                // -5).
                newBlock = map.getBC( i, -j, false );
                if( newBlock == null || newBlock.IsEmpty )
                    pathfindMap[i, j] = 0;
                else if( newBlock.IsDigable )
                    pathfindMap[i, j] = 1;
                else
                    pathfindMap[i, j] = 2;
            }
        }
    }


    public List<Vector2> GetPathToDigableBlock ( Vector2 start, Vector2 end )
    {
        // The position passes through IVector2 and then has its y flipped, so map (3, -5) becomes
        // grid (3, 5). The returned points stay in these grid coordinates and are not flipped
        // back.
        start = new IVector2( start ).GetVector2();
        start.y *= -1;
        end = new IVector2( end ).GetVector2();
        end.y *= -1;

        // This leg walks only through empty cells, so end must be an empty cell reachable from
        // start; otherwise FindPath returns null, unless start equals end.
        List<Vector2> path = FindPath( pathfindMap, start, end, false );

        // When no walking route exists, an empty list is returned. When no diggable cell can be
        // found or reached, null is returned instead, so callers must handle both.
        if( path == null )
            return new List<Vector2>();

        for( int i = 0; i < path.Count - 1; i++ )
        {
            Vector2 p = path[i];
            // A grid row is below MAP_HEIGTH, so p.y + 1 <= MAP_HEIGTH already holds and the grid
            // lookup is not reached. Each walking point except the last therefore gets groundMinus
            // subtracted, e.g. (4, 6) becomes (4, 5.7).
            if( p.y + 1 <= MapController.MAP_HEIGTH || pathfindMap[(int)p.x, (int)p.y + 1] == 0 )
            {
                p.y -= groundMinus;
                path[i] = p;
            }
        }

        // The last walking cell is left whole, taken off and used as the start of the digging leg.
        // The digging leg begins with that same cell, so it appears only once in the result.
        Vector2 pos = path.LastOrDefault();
        path.Remove( pos );

        // Rings grow outward from pos. A null result means no diggable cell was found in any ring.
        Vector2? neight = GetDigableNeight( pos );

        if( neight == null )
        {
            return null;
        }

        // In dig mode FindPath may stop at the first diggable cell it meets beside its route, so
        // this leg can end on a cell other than neight. These points keep their whole y values.
        List<Vector2> digablePath = FindPath( pathfindMap, pos, neight.Value, true );

        if( digablePath == null )
            return null;

        foreach( var p in digablePath )
            path.Add( p );

        return path;
    }

    /// <summary>
    /// Find nearest digable block
    /// </summary>
    /// <param name="startCell">Start cell</param>
    /// <param name="range">Range</param>
    /// <returns>Vector of nearest digable cell</returns>
    private Vector2D FindDigableCell ( Vector2D startCell, int range )
    {
        // Scans the square ring at distance range around startCell in this order: the row at y -
        // range from left to right, the column at x - range, the column at x + range, then the row
        // at y + range. Corners are taken only in the two rows. With (5, 10) and range 1 the order
        // is (4,9), (5,9), (6,9), (4,10), (6,10), (4,11), (5,11), (6,11). Range 0 tests startCell
        // itself.
        for( int i = -range; i <= range; i++ )
        {
            if( CheckCell( startCell, i, -range ) )
            {
                // Vector2D is a reference type here, so the hit is written into the caller's
                // object and that object is returned. GetDigableNeight passes a new one for each
                // ring.
                startCell.x += i;
                startCell.y += -range;
                return startCell;
            }
        }

        for( int i = -range + 1; i <= range - 1; i++ )
        {
            if( CheckCell( startCell, -range, i ) )
            {
                startCell.x += -range;
                startCell.y += i;
                return startCell;
            }
        }
        for( int i = -range+1; i <= range-1; i++ )
        {
            if( CheckCell( startCell, range, i ) )
            {
                startCell.x += range;
                startCell.y += i;
                return startCell;
            }
        }
        for( int i = -range; i <= range; i++ )
        {
            if( CheckCell( startCell, i, range ) )
            {
                startCell.x += i;
                startCell.y += range;
                return startCell;
            }
        }

        return null;
    }

    /// <summary>
    /// Check is cell inside map and has value
    /// </summary>
    /// <param name="startCell">Start cell</param>
    /// <param name="xOffset">Map x offset</param>
    /// <param name="yOffset">Map y offset</param>
    /// <param name="value">Value to check</param>
    /// <param name="checkPath">Check path</param>
    /// <returns>True if cell inside map and has value</returns>
    private bool CheckCell ( Vector2D startCell, int xOffset, int yOffset, int value = 1, bool checkPath = false )
    {
        // Bounds are tested on the offset cell before indexing, so an off-grid offset returns
        // false instead of throwing.
        if (startCell.x + xOffset < 0 || startCell.x + xOffset >= MapController.MAP_WIDTH)
            return false;
        if (startCell.y + yOffset < 0 || startCell.y + yOffset >= MapController.MAP_HEIGTH)
            return false;

        // value defaults to 1, the diggable code. The neighbour test runs only when checkPath is
        // true and the cell matched.
        return pathfindMap [startCell.x + xOffset, startCell.y + yOffset] == value &&
        (!checkPath || CellHavePathFromNotDown( startCell, xOffset, yOffset ));
    }

    /// <summary>
    /// Check is cell has path from side(not from down)
    /// </summary>
    /// <param name="v">Map vector of cell</param>
    /// <param name="xOffset">Map x offset</param>
    /// <param name="yOffset">Map y offset</param>
    /// <returns>True if cell has path from side(not from down)</returns>
    private bool CellHavePathFromNotDown( Vector2D v, int xOffset, int yOffset)
    {
        // pos is a copy, so stepping it around leaves v unchanged. It moves to x + 1, x - 1, then
        // y - 1 and y + 1 relative to v. At each step CheckCell reports whether that neighbour of
        // the offset cell is empty.
        Vector2D pos = new Vector2D( v.x, v.y );
        pos.x++;
        if( CheckCell( pos, xOffset, yOffset, 0 ) )
            return true;

        pos.x -=2;
        if( CheckCell( pos, xOffset, yOffset, 0 ) )
            return true;

        pos.x++;
        pos.y--;
        if( CheckCell( pos, xOffset, yOffset, 0 ) )
            return true;

        pos.y += 2;
        if( CheckCell( pos, xOffset, yOffset, 0 ) )
            return true;

        return false;
    }


    /// <summary>
    /// Get end positon in digable block
    /// </summary>
    /// <param name="pos">Start pos</param>
    /// <returns>End Cell</returns>
    private Vector2? GetDigableNeight(Vector2 pos)
    {
        // The first ring that holds a diggable cell wins, so nearness is measured by ring, not by
        // straight-line distance. pos is cast to int, which truncates.
        for( int i = 0; i < MapController.MAP_HEIGTH; i++ )
        {
            Vector2D v = FindDigableCell( new Vector2D( (int)pos.x, (int)pos.y ), i );
            if( v != null )
            {
                return new Vector2( v.x, v.y );
            }
        }

        return null;
    }

    public void SetEmpty ( int i, int j )
    {
        // Negative rows are flipped so both map rows and grid rows are accepted; j = -5 and j = 5
        // both clear grid (i, 5).
        if( j < 0 )
            j = -j;
        // Before Init there is no grid, so the call is ignored. Coordinates outside the grid are
        // not checked and throw IndexOutOfRangeException.
        if( pathfindMap == null ) return;

        bool isChange = pathfindMap[i, j] != 0;

        pathfindMap[i, j] = 0;

        // Listeners hear only real changes; clearing a cell that is already empty fires nothing.
        if( isChange && OnChangeMap != null )
            OnChangeMap( new IVector2( i, j ) );
    }

    /// <summary>
    /// Get path from map cell start positon to map cell end position
    /// </summary>
    /// <param name="start">Start position</param>
    /// <param name="end">End position</param>
    /// <returns>List of cells from start to end positon</returns>
    public List<Vector2> GetPath( Vector2 start, Vector2 end, bool withDig )
    {
        start = new IVector2( start ).GetVector2();
        start.y *= -1;
        end = new IVector2( end ).GetVector2();
        end.y *= -1;

        // With withDig true the search may cross diggable cells and stops at the first one it
        // meets. With false it stays on empty cells. A null result is passed straight back.
        List<Vector2> path = FindPath( pathfindMap, start, end, withDig );

        if( path == null )
            return path;

        for (int i = 0; i < path.Count; i++)
        {
            Vector2  p = path[i];
            // As in GetPathToDigableBlock, the first test holds for any grid row, so every point
            // here, the last one included, gets groundMinus subtracted from y.
            if( p.y + 1 <= MapController.MAP_HEIGTH || pathfindMap [(int)p.x, (int)p.y + 1] == 0)
            {
                p.y -= groundMinus;
                path[i] = p;
            }
        }

        // fix for don't turn back
        if( path.Count >= 2 )
        {
            // start now holds the converted grid start, and path[0] is that cell with y lowered by
            // groundMinus. With groundMinus 0.3 and start (4, 7), path[0] is (4, 6.7). A next
            // point of (4, 7.7) straddles 7, so path[0] is dropped, while (4, 5.7) keeps it.
            if( path[0].x == path[1].x )
            {
                if( (path[0].y > start.y && path[1].y < start.y) 
                    || (path[0].y < start.y && path[1].y > start.y) 
                    )
                {
                    path.RemoveAt(0);
                }
            }
            else
            {
                if( (path[0].x > start.x && path[1].x < start.x) 
                    || (path[0].x < start.x && path[1].x > start.x) 
                    )
                {
                    path.RemoveAt(0);
                }
            }
        }

        return path;
    }

    /// <summary>
    /// Keeps the list sorted by HeuristicEstimatePathLength alone, ignoring the cost so far, so
    /// FindPath runs as a greedy best-first search.
    /// </summary>
    public static void AddList( LinkedList<PathNode> list, PathNode node )
    {
        if( list.Count == 0 )
        {
            list.AddFirst( node );
            return;
        }

        foreach( var n in list )
        {
            // Strictly greater means a node with an equal estimate goes after those already there,
            // so ties come out in insertion order. When every estimate is 0, as in
            // FindPathToDigableBlock, each node goes to the end and the search is breadth-first.
            if( n.HeuristicEstimatePathLength > node.HeuristicEstimatePathLength )
            {
                // list.Find scans again for the LinkedListNode holding n. Returning right after
                // the insert avoids going on enumerating a list that has just changed.
                list.AddBefore( list.Find( n ), node );
                return;
            }
        }

        list.AddLast( node );
    }

    private bool CanDigInside( Vector2 pos )
    {
        // Rejects the last row and any cell whose y + 1 neighbour is diggable. Otherwise the cell
        // qualifies if its right neighbour is diggable, or its left one is when x - 1 is above 0.
        if( pos.y + 1 >= MapController.MAP_HEIGTH || pathfindMap[(int)pos.x, (int)pos.y + 1] == 1 )
            return false;
        if( pos.x + 1 < MapController.MAP_WIDTH && pathfindMap[(int)pos.x + 1, (int)pos.y]== 1  )
            return true;
        if( pos.x - 1 > 0 && pathfindMap[(int)pos.x - 1, (int)pos.y] == 1  )
            return true;
        if( pos.y + 1 < 52 && pathfindMap[(int)pos.x, (int)pos.y + 1] == 1  )
            return true;
        return false;
    }

    public List<Vector2> FindPath(byte[,] field, Vector2 start, Vector2 goal, bool oneIsEmpty)
    {
        var closedSet = new LinkedList<PathNode>();
        var openSet = new LinkedList<PathNode>();
        var startNode = new PathNode ()
        {
            Position = start,
            CameFrom = null,
            PathLengthFromStart = 0,
            HeuristicEstimatePathLength = GetHeuristicPathLength(start, goal)
        };

        AddList( openSet, startNode );

        // Each pass takes the open node with the smallest estimate. The search ends when that node
        // sits on goal or when the open list runs dry. In walk mode only empty cells are ever
        // added, so a goal on a non-empty cell returns null unless it equals start.
        while (openSet.Count != 0)
        {
            var currentNode = openSet.First.Value;
            // Unity's Vector2 == is an approximate compare, which is close enough for cells that
            // are whole steps apart.
            if (currentNode.Position == goal)
                return GetPathForNode (currentNode, groundMinus);
            
            openSet.RemoveFirst();
            closedSet.AddLast (currentNode);
            foreach (var neighbourNode in GetNeighbours (currentNode, goal, field, oneIsEmpty))
            {
                // In dig mode the first diggable neighbour becomes the new goal. It is queued
                // without the closed or open checks, and the break skips this node's other
                // neighbours. Its estimate was computed against the old goal, so other nodes may
                // still be popped before it ends the search.
                if( oneIsEmpty )
                {
                    if( field[(int)neighbourNode.Position.x, (int)neighbourNode.Position.y] == 1 )
                    {
                        goal = neighbourNode.Position;
                        AddList( openSet, neighbourNode );
                        break;
                    }
                }
                bool flag = false;
                foreach( var closed in closedSet )
                {
                    // continue only moves on to the next closed node; flag carries the match out
                    // of the loop.
                    if( neighbourNode.Position == closed.Position )
                    {
                        flag = true;
                        continue;
                    }
                }
                
                if( flag )
                    continue;

                PathNode existingNode = null;
                foreach( var open in openSet )
                {
                    if( neighbourNode.Position.x == open.Position.x && neighbourNode.Position.y == open.Position.y )
                        existingNode = open;
                }

                if( existingNode == null )
                {
                    AddList( openSet, neighbourNode );
                }
                else if( existingNode.PathLengthFromStart > neighbourNode.PathLengthFromStart )
                {
                    existingNode.CameFrom = currentNode;
                    existingNode.PathLengthFromStart = neighbourNode.PathLengthFromStart;
                }

            }
        }


        return null;
    }

    /// <summary>
    /// Breadth-first search through empty cells from start until CanDigInside accepts a cell.
    /// Because every estimate is 0, the open list stays first-in first-out and the path found has
    /// the fewest steps. Returns null when no reachable cell qualifies.
    /// </summary>
    public List<Vector2> FindPathToDigableBlock(byte[,] field, Vector2 start)
    {
        var closedSet = new LinkedList<PathNode>();
        var openSet = new LinkedList<PathNode>();
        var startNode = new PathNode ()
        {
            Position = start,
            CameFrom = null,
            PathLengthFromStart = 0,
            HeuristicEstimatePathLength = 0
        };

        AddList( openSet, startNode );

        while (openSet.Count != 0)
        {
            var currentNode = openSet.First.Value;
            // The start cell is tested before any expansion, so a start that already qualifies
            // gives a one-point path.
            if( CanDigInside(currentNode.Position) )
                return GetPathForNode (currentNode, groundMinus);
            
            openSet.RemoveFirst();
            closedSet.AddLast (currentNode);
            foreach (var neighbourNode in GetNeighbours (currentNode, field))
            {
                bool flag = false;
                foreach( var closed in closedSet )
                {
                    if( neighbourNode.Position == closed.Position )
                    {
                        flag = true;
                        continue;
                    }
                }

                if( flag )
                    continue;

                PathNode existingNode = null;
                foreach( var open in openSet )
                {
                    if( neighbourNode.Position.x == open.Position.x && neighbourNode.Position.y == open.Position.y )
                        existingNode = open;
                }

                if( existingNode == null )
                {
                    AddList( openSet, neighbourNode );
                }
                else if( existingNode.PathLengthFromStart > neighbourNode.PathLengthFromStart )
                {
                    existingNode.CameFrom = currentNode;
                    existingNode.PathLengthFromStart = neighbourNode.PathLengthFromStart;
                }

            }
        }


        return null;
    }

    private static float GetHeuristicPathLength (Vector2 from, Vector2 to)
    {
        // Straight-line distance; (0, 0) to (3, 4) gives 5.
        return Mathf.Sqrt(Mathf.Pow(from.x - to.x, 2 ) + Mathf.Pow(from.y - to.y, 2));
    }

    /// <summary>
    /// Collects up to four orthogonal neighbours in the order right, left, y - 1, y + 1, skipping
    /// cells off the grid. Dig mode rejects only code 2, while walk mode accepts only code 0. This
    /// order decides which diggable cell FindPath takes first and how ties queue.
    /// </summary>
    private static List<PathNode> GetNeighbours(PathNode pathNode, Vector2 goal, byte[,] field, bool oneIsEmpty)
    {
        var result = new List<PathNode>();

        Vector2 [] neighbourPoints = new Vector2[4];
        neighbourPoints[0] = new Vector2 (pathNode.Position.x + 1, pathNode.Position.y);
        neighbourPoints[1] = new Vector2 (pathNode.Position.x - 1, pathNode.Position.y);
        neighbourPoints[2] = new Vector2 (pathNode.Position.x, pathNode.Position.y - 1);
        neighbourPoints[3] = new Vector2 (pathNode.Position.x, pathNode.Position.y + 1);

        foreach (var point in neighbourPoints)
        {
            //  Map borders check
            if (point.x < 0 || point.x >= field.GetLength(0))
                continue;
            
            if (point.y < 0 || point.y >= field.GetLength(1))
                continue;

            if( oneIsEmpty )
            {
                if( field[(int)point.x, (int)point.y] == 2 )
                    continue;
            }
            else if (field[(int)point.x, (int)point.y] != 0)
                continue;

            // Every step costs 1. The estimate uses the goal passed in, which FindPath may have
            // just changed.
            var neighbourNode = new PathNode ()
            {
                Position = point,
                CameFrom = pathNode,
                PathLengthFromStart = pathNode.PathLengthFromStart + 1,
                HeuristicEstimatePathLength = GetHeuristicPathLength(point, goal)
            };

            result.Add (neighbourNode);
        }

        return result;
    }

    /// <summary>
    /// Works like the other overload, but takes the y + 1 neighbour before y - 1, accepts only
    /// empty cells and sets a zero estimate.
    /// </summary>
    private static List<PathNode> GetNeighbours(PathNode pathNode, byte[,] field)
    {
        var result = new List<PathNode>();

        Vector2 [] neighbourPoints = new Vector2[4];
        neighbourPoints[0] = new Vector2 (pathNode.Position.x + 1, pathNode.Position.y);
        neighbourPoints[1] = new Vector2 (pathNode.Position.x - 1, pathNode.Position.y);
        neighbourPoints[2] = new Vector2 (pathNode.Position.x, pathNode.Position.y + 1);
        neighbourPoints[3] = new Vector2 (pathNode.Position.x, pathNode.Position.y - 1);

        foreach (var point in neighbourPoints)
        {
            //  Map borders check
            if (point.x < 0 || point.x >= field.GetLength(0))
                continue;
            
            if (point.y < 0 || point.y >= field.GetLength(1))
                continue;
            
            if (field[(int)point.x, (int)point.y] != 0)
                continue;
            
            var neighbourNode = new PathNode ()
            {
                Position = point,
                CameFrom = pathNode,
                PathLengthFromStart = pathNode.PathLengthFromStart + 1,
                HeuristicEstimatePathLength = 0
            };

            result.Add (neighbourNode);
        }

        return result;
    }

    private List<Vector2> GetPathForNode (PathNode pathNode, float groundMinus)
    {
        // Follows the CameFrom links back from the found node and reverses them, so the list runs
        // from start to goal with both ends included.
        var result = new List<Vector2> ();
        var currentNode = pathNode;
        while (currentNode != null)
        {
            result.Add (currentNode.Position);
            currentNode = currentNode.CameFrom;
        }
        result.Reverse ();
        return result;
    }

    /// <summary>
    /// Search node holding a cell, its step count from the start, its parent link for rebuilding
    /// the path, and its estimate to the goal.
    /// </summary>
    public class PathNode
    {
        public Vector2 Position { get; set; }
        public int PathLengthFromStart { get; set; }
        public PathNode CameFrom { get; set; }
        public float HeuristicEstimatePathLength { get; set; }
        public float EstimateFullPathLength
        {
            // Cost so far plus estimate; AddList orders nodes by HeuristicEstimatePathLength
            // instead.
            get { return PathLengthFromStart + HeuristicEstimatePathLength; }
        }
    }
}
