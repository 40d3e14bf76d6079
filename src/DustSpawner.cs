/*
 * Pools dust effects: SpawnDust reuses the first inactive pooled object or instantiates a new one,
 * then positions, scales and activates it. The pool only grows, and Awake publishes the latest
 * instance statically.
 */
using System.Collections.Generic;
using UnityEngine;

public class DustSpawner : MonoBehaviour
{
	public static DustSpawner Instance;
	public GameObject Prefab;

	public List<GameObject> gos = new List<GameObject>();
	
	private void Awake()
	{
		Instance = this;
	}

	public void SpawnDust(Vector3 pos)
	{
		var go = GetDust();
		go.transform.position = pos;
		go.transform.localScale = new Vector3(0.35f,0.35f, 0.2f);
		go.SetActive(true);
	}

	GameObject GetDust()
	{
		GameObject go = null;
		foreach (var g in gos)
		{
			if (!g.activeInHierarchy)
			{
				go = g;
				break;
			}
		}

		if (go == null)
		{
			go = Instantiate(Prefab);
			gos.Add(go);
			return go;
		}

		return go;
	}
}
