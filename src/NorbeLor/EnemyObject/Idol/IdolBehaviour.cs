/*
 * Base for idols that call Shoot on a repeating timer while enabled, with subclasses overriding
 * Shoot and SetOption. Enabling starts the loop, and disabling clears the active flag and stops
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace NorbeLor.EnemyObject.Idol
{
    public abstract class IdolBehaviour : MonoBehaviour
    {
        public IdolType idolType;
        public GameObject body;

        private bool _isActive;

        private Coroutine _shootCoroutine;

        /// <summary>
        /// Seconds between shots, read again at the start of each wait.
        /// </summary>
        public float timeWait = 10;

        private void Start()
        {

        }

        protected virtual void OnEnable()
        {
            _isActive = true;
            _shootCoroutine = StartCoroutine(ShootProcess());
        }

        private void OnDisable()
        {
            _isActive = false;
            if (_shootCoroutine != null)
            {
                StopCoroutine(_shootCoroutine);
            }
        }

        public virtual void SetOption(Dictionary<string, object> option)
        {
            // Throws KeyNotFoundException if the option dictionary has no graphicVector entry.
            GraphicVector graphicVector = (GraphicVector)option["graphicVector"];

            switch (graphicVector)
            {
                case GraphicVector.down:
                    break;
                case GraphicVector.up:
                    break;
                case GraphicVector.left:
                    break;
                case GraphicVector.right:
                    break;
                case GraphicVector.none:
                default:
                    break;

            }
        }

        IEnumerator ShootProcess()
        {
            // The wait comes before Shoot, so with timeWait 10 the shots land 10, 20 and 30
            // seconds after enabling.
            while (_isActive)
            {
                yield return new WaitForSeconds(timeWait);
                Shoot();
            }
        }

        protected virtual void Shoot()
        {
        }

    }

}
