/*
 * Deals box types at random from a limited stock, using up one unit per draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class MapGenerationInfo:MonoBehaviour
{
	protected Dictionary<BoxTypes,int> chestTypesCount=new Dictionary<BoxTypes, int>
	{
		{BoxTypes.SIMPLE,30},{BoxTypes.EXPENSIVE,8},{BoxTypes.RARE,2}
	};


	public BoxTypes GetRandomAvailableBoxType()
	{
		// Each remaining type is equally likely, whatever count it has left.
		var result = chestTypesCount.Keys.ElementAt(Random.Range(0,chestTypesCount.Count));
		chestTypesCount[result]--;
		if (chestTypesCount[result]<=0)
		{
			// Drops a used-up type so it can't be drawn again.
			chestTypesCount.Remove(result);
		}
		return result;
	}
}
