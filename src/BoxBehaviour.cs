using UnityEngine;

/// <summary>
/// A crate buried in a block. Digging or blasting its block wakes it: it drops out and lies in the
/// field; a blast that reaches it there breaks it and frees the key it holds. Saved as a DBDataBox
/// without a GUID.
/// </summary>
public class BoxBehaviour : MonoBehaviour
{
    public DBDataBox data;
    /// <summary> GUID of the key inside, or null. </summary>
    public string keyInside;

    public void WakeUp()
    {
        data.inGround = false;
        Rigidbody2D body = GetComponent<Rigidbody2D>();
        body.isKinematic = false;
        body.gravityScale = 1;
        body.WakeUp();
    }

    public void Break()
    {
        if (!string.IsNullOrEmpty(keyInside))
        {
            Singleton<ChestController>.Instance.SpawnKey(keyInside, transform.position.x, transform.position.y, null, new DBDataKey());
        }
        Singleton<DBController>.Instance.AddToDeletableList(data);
        Destroy(gameObject);
    }
}
