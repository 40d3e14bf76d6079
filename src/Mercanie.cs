/*
 * A component whose Start and Update are both empty.
 */
using System;
using Facebook.Unity;
using SmartLocalization;
using UnityEngine;
using Random = UnityEngine.Random;

public class Mercanie : MonoBehaviour {

	void Start ()
	{
		
	}
	
    void Update () {
    }
}
