/*
 * Moves a block back and forth between two fixed world points by adding a force toward the current
 * target on each physics step. It starts toward endPoint. Within 0.1 units of a target it turns
 * and sets its velocity straight at the other point.
 */
using UnityEngine;

namespace NorbeLor.EnemyObject.MoveBlock
{
    public class MoveBlock : MonoBehaviour
    {
        public GameObject graphicObject;
        public Rigidbody2D rb;

        /// <summary>
        /// False while heading to endPoint, true while heading to startPoint.
        /// </summary>
        private bool forwardMove;
        public float speedMove;

        public Vector2 startPoint;
        public Vector2 endPoint;

        private Vector2 moveVector
        {
            get
            {

                return forwardMove ?
                                (startPoint - (Vector2)transform.position).normalized * speedMove :
                                (endPoint - (Vector2)transform.position).normalized * speedMove;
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

        private void CheckChange()
        {
            if (forwardMove)
            {
                if ((startPoint - (Vector2)transform.position).magnitude <= .1f)
                {
                    forwardMove = false;
                    rb.velocity = moveVector;
                    // Returning here keeps the second check from flipping straight back when both
                    // points lie within 0.1 of the block.
                    return;
                }
            }

            if (!forwardMove)
            {
                if ((endPoint - (Vector2)transform.position).magnitude <= .1f)
                {
                    forwardMove = true;
                    // E.g. with start (0,0), end (4,0) and speedMove 2, reaching (3.95,0) flips
                    // the direction and sets velocity to (-2,0).
                    rb.velocity = moveVector;
                }
            }
        }

        void OnDrawGizmos()
        {
            Gizmos.DrawLine(startPoint, endPoint);
        }

        private void Move()
        {
            CheckChange();
            rb.AddForce(moveVector, ForceMode2D.Force);
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            PlayerController player = collision.collider.GetComponent<PlayerController>();

            if (player != null)
            {
                PlayerDamage(player);
            }
        }

        /// <summary>
        /// Does nothing here; subclasses can override it to react to player contact.
        /// </summary>
        protected virtual void PlayerDamage(PlayerController player)
        {
        }
    }

}
