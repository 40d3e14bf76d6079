/*
 * Pushes a spinning block toward an end transform with a steady force and torque on each physics
 * step, and hurts the player on collision. Once within 0.1 units of the end, it resets velocity,
 * raises OnEnd and skips that step's force and torque.
 */
using UnityEngine;

namespace NorbeLor.EnemyObject.BlockGenerator
{
    public class MoveBlock : MonoBehaviour
    {
        public GameObject graphicObject;
        public Rigidbody2D rb;

        public float torqueSpeed;

        public float speedMove;
        public float damageValue;

        public Transform startPoint;
        public Transform endPoint;

        public System.Action OnEnd;

        /// <summary>
        /// Unit direction from the current position to endPoint, scaled by speedMove; e.g. an end 3
        /// right and 4 up with speedMove 2 gives (1.2, 1.6).
        /// </summary>
        private Vector2 moveVector
        {
            get
            {
                return new Vector2(
                       endPoint.position.x - transform.position.x,
                       endPoint.position.y - transform.position.y).normalized * speedMove;
            }
        }

        public void OnEnable()
        {
        }

        private void FixedUpdate()
        {
            Move();
        }

        private void OnDisable()
        {
        }

        private bool CheckEnd()
        {
            if (((Vector2)endPoint.position - (Vector2)transform.position).magnitude > 0.1f)
            {
                return false;
            }

            rb.velocity = moveVector;

            // OnEnd fires on every physics step the block stays within range, not only the first.
            if (OnEnd != null)
            {
                OnEnd();
            }

            return true;
        }

        void OnDrawGizmos()
        {
            Gizmos.DrawLine(startPoint.position, endPoint.position);
        }

        private void Move()
        {
            if (CheckEnd())
            {
                return;
            }

            rb.AddForce(moveVector, ForceMode2D.Force);
            rb.AddTorque(torqueSpeed, ForceMode2D.Force);
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            PlayerController player = collision.collider.GetComponent<PlayerController>();

            if (player != null)
            {
                PlayerDamage(player);
            }
        }

        protected virtual void PlayerDamage(PlayerController player)
        {
            // Passes the negated damageValue, so health drops by that amount.
            Singleton<HealthController>.Instance.AddHealth(-damageValue);
        }

    }

}
