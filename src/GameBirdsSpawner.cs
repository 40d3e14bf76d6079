/*
 * Spawns one creature right away, then another every 5 to 15 seconds for as long as the object
 * lives. Inactive creatures are reused before new ones are instantiated. Direction, wave shape,
 * animation and depth layer are each chosen at random. birdsAnim and birdsBool are parallel
 * arrays, so birdsBool must have an entry for every animation index.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameBirdsSpawner : MonoBehaviour
{
	public GameBird birdPrefab;
	public string[] birdsAnim;
	public bool[] birdsBool;

	private List<GameBird> birds = new List<GameBird>();

	private void Awake()
	{
		StartCoroutine(SpawnEnumerator());
	}

	IEnumerator SpawnEnumerator()
	{
		while (true)
		{
			SpawnBird();
			yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 15f));
		}
	}

	GameBird GetBird()
	{
		var bird = birds.FirstOrDefault(bird1 => !bird1.gameObject.activeSelf);

		if (bird != null)
			return bird;

		bird = Instantiate(birdPrefab.gameObject).GetComponent<GameBird>();
		birds.Add(bird);
		return bird;
	}

	void SpawnBird()
	{
		var bird = GetBird();

		bird.gameObject.SetActive(true);
		// The integer Random.Range excludes its maximum, so each of these flags is true half the
		// time.
		bird.cosMove = Random.Range(0, 2) == 0;
		bird.negativeMove = Random.Range(0, 2) == 0;

		// The animation index also selects the matching isBird flag.
		int i = UnityEngine.Random.Range(0, birdsAnim.Length);

		bird.isBird = birdsBool[i];
		bird.animator.Play(birdsAnim[i]);

		// Rightward movers start at x 0 and leftward movers at x 60, inside GameBird's despawn
		// range. The y given here is replaced by the wave formula on the next Update.
		bird.transform.position = (bird.negativeMove) ? new Vector3(0f, birdPrefab.yOfsset) : new Vector3(60f, birdPrefab.yOfsset);

		// Half of the creatures go on the Background layer at half scale, 0.0025; the rest keep
		// the prefab's sorting at 0.005. The x scale is negated for rightward movers, which
		// mirrors the sprite.
		if (Random.Range(0, 2) == 0)
		{
			bird.SpriteRenderer.sortingLayerName = "Background";
			bird.SpriteRenderer.sortingOrder = 6;
			bird.transform.localScale = new Vector2((bird.negativeMove) ? -0.0025f : 0.0025f, 0.0025f);
		}
		
		else
		{
			bird.SpriteRenderer.sortingLayerName = birdPrefab.SpriteRenderer.sortingLayerName;
			bird.SpriteRenderer.sortingOrder = birdPrefab.SpriteRenderer.sortingOrder;
			bird.transform.localScale = new Vector2((bird.negativeMove) ? -0.005f : 0.005f, 0.005f);
			// Animation indices 1 and 3 are shrunk a further 1.5 times, so 0.005 becomes about
			// 0.0033.
			if (i == 1 || i == 3) bird.transform.localScale = bird.transform.localScale / 1.5f;
		}
	}
}
