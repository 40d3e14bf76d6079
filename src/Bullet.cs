using UnityEngine;

/// <summary>
/// An idol's shot: it flies one way at speedMove, hurts the player it hits and is gone on the
/// first solid thing it meets.
/// </summary>
public class Bullet : MonoBehaviour
{
    public enum BulletMoveVector
    {
        up,
        down,
        left,
        right
    }

    public float speedMove = 4f;

    /// <summary>
    /// Health taken from the player on a hit.
    /// </summary>
    public float damage = 5f;

    protected Rigidbody2D rb;

    private BulletMoveVector moveVector;

    protected virtual void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    public void SetMoveVector(BulletMoveVector vector)
    {
        moveVector = vector;
    }

    public Vector2 GetMoveVector()
    {
        switch (moveVector)
        {
            case BulletMoveVector.up:
                return Vector2.up;
            case BulletMoveVector.down:
                return Vector2.down;
            case BulletMoveVector.left:
                return -Vector2.right;
            default:
                return Vector2.right;
        }
    }

    void FixedUpdate()
    {
        Move();
    }

    protected virtual void Move()
    {
        rb.velocity = GetMoveVector() * speedMove;
    }

    protected virtual void PlayerDamage(PlayerController player)
    {
        HealthController.Instance.AddHealth(-damage);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        PlayerController player = other.GetComponent<PlayerController>();
        if (player != null)
        {
            PlayerDamage(player);
            Destroy(gameObject);
        }
        else if (!other.isTrigger)
        {
            Destroy(gameObject);
        }
    }
}
