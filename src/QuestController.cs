/*
 * Adds no members of its own to the ExEvent.EventBehaviour base.
 */
using UnityEngine;

public class QuestController : ExEvent.EventBehaviour
{
}
