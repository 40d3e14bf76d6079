using UnityEngine;

/// <summary>
/// What lies on one side of the dog: the block and the stone that an overlap finds there, or the
/// dug cell's empty block in the map. A side where nothing was found has a null block.
/// </summary>
public class Neighbour
{
    /// <summary>
    /// Radius of the overlap circle around the probed point.
    /// </summary>
    private const float OverlapRadius = 0.1f;

    public BlockController BC;
    public BreakableMonoBehaviour Stone;

    public bool IsEmpty
    {
        get { return BC != null && BC.IsEmpty; }
    }

    public bool IsEmptyOrNull
    {
        get { return BC == null || BC.IsEmpty; }
    }

    public bool IsEmptyBlockWithoutStoneOrNull
    {
        get { return IsEmptyOrNull && Stone == null; }
    }

    public bool IsDigable
    {
        get { return BC != null && BC.IsDigable; }
    }

    public bool IsTopDoor
    {
        get { return BC != null && BC.IsTopDoor; }
    }

    public bool IsFloorFall
    {
        get { return BC != null && BC.IsFloorFall; }
    }

    /// <summary>
    /// Probes the point delta away from position towards direction (Undefined probes position
    /// itself, the dog's own cell): the block is taken from the masked layers other than "Stones",
    /// the stone from "Stones".
    /// </summary>
    public static Neighbour OverlapBlock(Vector2 position, Direction direction, int layerMask, float delta)
    {
        Vector2 side = Vector2.zero;
        if ((direction & Direction.Left) != 0)
        {
            side.x -= 1;
        }
        if ((direction & Direction.Right) != 0)
        {
            side.x += 1;
        }
        if ((direction & Direction.Up) != 0)
        {
            side.y += 1;
        }
        if ((direction & Direction.Down) != 0)
        {
            side.y -= 1;
        }
        Vector2 point = position + side * delta;
        int stonesMask = 1 << LayerMask.NameToLayer("Stones");

        var neighbour = new Neighbour();
        Collider2D block = Physics2D.OverlapCircle(point, OverlapRadius, layerMask & ~stonesMask);
        if (block != null)
        {
            neighbour.BC = block.GetComponentInParent<BlockController>();
        }
        else
        {
            // A dug cell's empty block lets rays and the overlap through: it is taken from the map.
            neighbour.BC = Singleton<Map>.Instance.GetBlockController(Mathf.RoundToInt(point.x), -Mathf.RoundToInt(point.y)) as EmptyBlockController;
        }
        Collider2D stone = Physics2D.OverlapCircle(point, OverlapRadius, layerMask & stonesMask);
        if (stone != null)
        {
            neighbour.Stone = stone.GetComponentInParent<BreakableMonoBehaviour>();
        }
        return neighbour;
    }
}
