/*
 * Serializable wrapper so Unity can serialize a list of frame tutorial types.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class AvailableFrameTutorialsContainer
{
	[SerializeField]
	public List<FrameTutorialTypes> at;
}
