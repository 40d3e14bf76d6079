/*
 * Models a fixed square stone. Save writes its sprite name, its position with Y negated, Circle
 * set to false and its admin flag into its DBDataStone record. Break queues that record for
 * deletion and destroys the object, and OnDestroy unregisters it from StonesController.
 */
using UnityEngine;

public class SquareStoneBehaviour : BreakableMonoBehaviour
{
    public bool isAdmin;

    public SpriteRenderer Sprite;

    public DBDataStone data
    {
        get { return _data; }
        set { _data = value; }
    }

    public DBDataStone _data;

    private void OnDestroy()
    {
        StonesController.Instance.RemoveSquareStone(this);
    }

    public void Save()
    {
        data.Sprite = Sprite.sprite.name;
        data.Circle = false;
        data.PositionX = transform.position.x;
        data.PositionY = -transform.position.y;
        data.IsAdmin = isAdmin;

        DBController.Instance.AddObject<DBDataStone>(data, false);
    }

    public override void Break()
    {
        DBController.Instance.AddToDeletableList(data);
        Destroy(gameObject);
    }
}
