/*
 * Idol that runs a repeating poison cloud cycle and drains player health while the cloud is active
 * and the player stands in the damage region. The base timer's first Shoot starts the cycle. The
 * trigger helper's enter and exit callbacks keep the isPlayer flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace NorbeLor.EnemyObject.Idol
{
    public class PoisonCloudIdol : IdolBehaviour
    {
        public TriggerHelper damageRegion;
        public BoxCollider2D boxCollider2D;

        private bool isPoisonActive;
        /// <summary>
        /// Set by the damage region callbacks and not cleared when the cloud turns off.
        /// </summary>
        private bool isPlayer;

        public GameObject textActive;
        public float damageValue;

        private float lastDamageTime;

        private Coroutine poisonRegionCoroutine;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Disabling the object ended the cloud cycle, so the next Shoot starts it again.
            poisonRegionCoroutine = null;

            // Assignment replaces any earlier callbacks, so enabling the object again does not
            // stack handlers.
            damageRegion.OnEnter = ColliderEnter;
            damageRegion.OnExit = ColliderExit;
        }

        protected override void Shoot()
        {
            base.Shoot();

            GenerateBulllet();
        }

        public override void SetOption(Dictionary<string, object> option)
        {
            base.SetOption(option);
        }

        private void Update()
        {
            if (isPoisonActive && isPlayer)
            {
                // Damages at most once per second: with lastDamageTime 10, the next hit waits
                // until Time.time passes 11.
                if (lastDamageTime + 1 < Time.time)
                {
                    lastDamageTime = Time.time;
                    Singleton<HealthController>.Instance.AddHealth(-damageValue);
                }
            }
        }

        protected void GenerateBulllet()
        {
            // The first call starts the cloud cycle, which then repeats by itself.
            if (poisonRegionCoroutine == null)
                poisonRegionCoroutine = StartCoroutine(StartPoisonRegion());
        }

        /// <summary>
        /// With timeWait 10, the cloud first turns on 25 seconds after enabling and stays on for 5
        /// seconds. It then turns on again every 20 seconds.
        /// </summary>
        private IEnumerator StartPoisonRegion()
        {
            while (true)
            {
                yield return new WaitForSeconds(15);

                ActivePoisonCloud();

                yield return new WaitForSeconds(5);

                DeactivePoisonCloud();
            }
        }

        /// <summary>
        /// The indicator object's active state mirrors isPoisonActive.
        /// </summary>
        private void ActivePoisonCloud()
        {
            isPoisonActive = true;
            textActive.SetActive(isPoisonActive);
        }


        private void DeactivePoisonCloud()
        {
            isPoisonActive = false;
            textActive.SetActive(isPoisonActive);
        }

        /// <summary>
        /// Only colliders that carry a PlayerController change isPlayer; other colliders are
        /// ignored.
        /// </summary>
        private void ColliderEnter(Collider2D collision)
        {
            PlayerController player = collision.GetComponent<PlayerController>();
            if (player != null)
            {
                isPlayer = true;
            }
        }

        private void ColliderExit(Collider2D collision)
        {
            PlayerController player = collision.GetComponent<PlayerController>();
            if (player != null)
            {
                isPlayer = false;
            }
        }
    }

}
