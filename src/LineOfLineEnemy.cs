/*
 * Lays out a row of cell sprites for a line enemy, sets the enemy's movement borders and the
 * collider's size, and answers height and tilt queries for any x along the row. Init must run
 * before use; it also stores the data record that Save writes back.
 */
using UnityEngine;

public class LineOfLineEnemy : MonoBehaviour
{
    public int TestSize;

	int xSize;
	public AnimationCurve curve;
	public AnimationCurve angleCurve;
	public Transform childT;

	public bool positiveMoving;
	public LineEnemyBehaviour enemy;

	public GameObject[] cells;
	const float localSize = 12.29508f;

	public BoxCollider2D collider;

	public float leftMoveBorder;
	public float rightMoveBorder;
	public float cellMargin;

	public float maxY;
	public float minY;

	private DBDataEnemy _data;
    private Vector2 start = Vector2.zero;

    public DBDataEnemy data
	{
		get
		{
			return _data;
		}
		set
		{
			_data = value;
		}
	}
    public GameObject leftChild;

    private void Start()
    {
    }
   
   
   public void Save()
	{
		// The write is skipped when the stored line start and enemy position are both unchanged.
		if (data.PositionX == start.x && data.PositionY == start.y)
		{
			if (data.StartPositionX == enemy.transform.position.x)
			{
				if (data.StartPositionY == enemy.transform.position.y)
				{
					return;
				}
			}
		}
		data.PositionX = start.x;
		data.PositionY = start.y;
		data.FloatValue = xSize;
		data.StartPositionX = enemy.transform.position.x;
		data.StartPositionY = enemy.transform.position.y;
		DBController.Instance.AddObject<DBDataEnemy>(data);
	}

    public void Init(int sizex, Vector2 start, DBDataEnemy data)
    {
        this.start = start;
        xSize = (sizex);
        // An even size anchors the row at start and hides the cells on the right; an odd size
        // centres it by hiding cells equally on both sides.
        if (xSize % 2 == 0)
        {
            InitAsHalfLine(start);
        }
        else
        {
            InitAsFullLine(start);
        }

        // Turns on the first child of the hidden cell just outside each end of the visible run;
        // leftChild stands in when the first cell is visible.
        GameObject edgeCell = this.leftChild;
        for (int i = 0; i < cells.Length; i++)
        {
            if (cells[i].GetComponent<SpriteRenderer>().enabled)
                break;
            edgeCell = cells[i];
        }

        edgeCell.transform.GetChild(0).gameObject.SetActive(true);

        for (int i = cells.Length - 1; i >= 0; i--)
        {
            if (cells[i].GetComponent<SpriteRenderer>().enabled)
                break;
            edgeCell = cells[i];
        }

        edgeCell.transform.GetChild(0).gameObject.SetActive(true);

        this.data = data;
        // A stored StartPositionY of exactly 0 counts as no saved enemy position.
        if (data.StartPositionY != 0)
        {
            enemy.transform.position = new Vector3(data.StartPositionX, data.StartPositionY);
        }
    }

    private void InitAsHalfLine(Vector2 start)
    {
        transform.position = start;


        for (int i = xSize; i < cells.Length; i++)
        {
            cells[i].GetComponent<SpriteRenderer>().enabled = false;
        }



        leftMoveBorder = cellMargin - 0.5f;
        rightMoveBorder = xSize - cellMargin - 0.5f;

        collider.size = new Vector2(xSize + 2 + 2, 6);
        collider.offset = new Vector2(xSize / 2f - 0.5f + 1f - 0.5f, -1);

    }

    void InitAsFullLine(Vector2 start)
    {
        Vector3 v3 = start;
        // Example: 9 cells and xSize 5 shift the row left by 2 and hide cells 0, 1, 7 and 8. With
        // cellMargin 0, the borders become 1.5 and 6.5.
        v3.x -= (cells.Length - xSize) / 2f;
        transform.position = v3;

        int sizeOnOneSide = (cells.Length - xSize) / 2;

        for (int i = 0; i < sizeOnOneSide; i++)
        {
            cells[i].GetComponent<SpriteRenderer>().enabled = false;
        }

        for (int i = cells.Length - 1; i >= cells.Length - sizeOnOneSide; i--)
        {
            cells[i].GetComponent<SpriteRenderer>().enabled = false;
        }



        leftMoveBorder = sizeOnOneSide + cellMargin - 0.5f;
        rightMoveBorder = cells.Length - (1 + sizeOnOneSide + cellMargin) + 0.5f;

        collider.size = new Vector2(xSize + 2 + 2, 6);
        collider.offset = new Vector2(xSize / 2f + 0.5f + 1f, -1);
    }

    public float GetYForX(float x)
    {
        return curve.Evaluate(GetPercent(x));
    }

    /// <summary>
    /// Maps x to 0 at the row's centre and 1 at its ends. With 9 cells the centre is 4.5, so x 4
    /// gives 0 and x -0.5 gives 1.
    /// </summary>
    float GetPercent(float x)
    {
        float pos = 0.5f + (cells.Length - 1) / 2f;
        x += 0.5f;
        return (Mathf.Abs(pos - x)) / pos;
    }

    /// <summary>
    /// Left of centre the tilt runs from 0 towards -12.263 along angleCurve; on the right it runs
    /// towards +12.263.
    /// </summary>
    public float GetAngleForY(float x)
    {
        if (x < 0.5f + (cells.Length - 1) / 2f)
        {
            return Mathf.Lerp(0, -12.263f, angleCurve.Evaluate(GetPercent(x)));
        }

        return Mathf.Lerp(0, 12.263f, angleCurve.Evaluate(GetPercent(x)));
    }
}
