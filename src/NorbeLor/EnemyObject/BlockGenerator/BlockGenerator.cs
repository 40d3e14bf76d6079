/*
 * Sends a rolling stone back to the start block each time its MoveBlock signals the end of a move,
 * wiring that callback on enable.
 */
using UnityEngine;

namespace NorbeLor.EnemyObject.BlockGenerator
{
    public class BlockGenerator : MonoBehaviour
    {
        public Transform startBlock;
        public Transform endBlock;
        public Transform rollStone;

        // Use this for initialization
        void Start() 
        {

        }

        void OnEnable()
        {
            MoveBlock b = rollStone.GetComponent<MoveBlock>();
            // Replaces any earlier OnEnd handler.
            b.OnEnd = MoveComplited;
        }

        void OnDisable()
        {
 
        }

        void MoveComplited()
        {
            rollStone.transform.position = startBlock.position;
        }

    }
}
