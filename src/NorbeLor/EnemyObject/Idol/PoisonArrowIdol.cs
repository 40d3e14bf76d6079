/*
 * Idol that fires one bullet from prefab at shootPoint on each timer tick, moving in the direction
 * set through SetOption.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NorbeLor.EnemyObject.Idol
{
    public class PoisonArrowIdol : IdolBehaviour
    {
        public Transform shootPoint;
        public GameObject prefab;

        private Bullet.BulletMoveVector shootVector;

        protected override void Shoot()
        {
            base.Shoot();

            GenerateBulllet();

        }

        public override void SetOption(Dictionary<string, object> option)
        {
            base.SetOption(option);

            // Needs a moveVector entry as well as the base class's graphicVector entry; until this
            // runs, the bullet direction is the enum default.
            shootVector = (Bullet.BulletMoveVector)option["moveVector"];
        }

        protected void GenerateBulllet()
        {
            GameObject bulletObj = GameObject.Instantiate(prefab);

            bulletObj.transform.position = shootPoint.position;
            bulletObj.SetActive(true);
            bulletObj.GetComponent<Bullet>().SetMoveVector(shootVector);
        }

    }

}
