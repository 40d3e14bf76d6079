/*
 * Declares an empty MonoBehaviour with no members, so attaching it adds no behaviour.
 */
using ExEvent;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;

public class IngameTutorialArrow : MonoBehaviour
{
}
