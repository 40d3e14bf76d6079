/*
 * Holds the main sprite, tint color and stone sprites for one kind of ground layer, which
 * GroundLayer refers to through its type field.
 */
using UnityEngine;

public class GroundLayerType : MonoBehaviour
{
		public Sprite mainSprite;
		public Color color;
		public Sprite[] stoneSprites;
}
