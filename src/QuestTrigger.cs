/*
 * Only holds a public Canvas reference and defines no behaviour.
 */
using UnityEngine;


public class QuestTrigger : MonoBehaviour {

    public GameObject Canvas;

}
