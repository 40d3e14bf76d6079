/*
 * Spawns decorative birds forever at random intervals, each with a random path entry and a random
 * bird animation. BirdAnimationEntry pairs a path clip name with a mirror flag and whether the
 * bird flies under the title. The spawner instantiates the bird template, hands the chosen values
 * to BirdController.SetAnim and then reparents and scales it by entry kind. Both entries and
 * animsBird must hold at least one item, or the indexing throws.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class BirdAnimationEntry {
    public string anim;
    public bool animFlip;
    public bool isUnderTitle = false;
}

public class BirdSpawner : MonoBehaviour {
    public static BirdSpawner Instance;

	public GameObject bird;

    public RectTransform[] currentBirds;

    public string[] animsBird;

    public Transform underTitleTransform;

    public BirdAnimationEntry[] entries;

    void Awake() {
        Instance = this;
    }
    
    void Start() {
        StartCoroutine(SpawnEnumerator());
    }

    IEnumerator SpawnEnumerator() {
      
        // Spawns immediately on Start, then repeats until the object is destroyed or disabled.
        while (true) {

            SpawnBird();
            // The int overload excludes the upper bound, so waits are 3 to 7 whole seconds.
            yield return new WaitForSeconds(Random.Range(3, 8));
        }
    }

    void SpawnBird() {


        var birdObj = Instantiate(bird.gameObject);
        birdObj.transform.SetParent(gameObject.transform);
        // SetParent keeps the world scale, so the template's local scale is copied back to undo
        // the parent's scaling.
        birdObj.transform.localScale = bird.transform.localScale;

        var rnd = Random.Range(0, entries.Length);

        birdObj.GetComponent<BirdController>().SetAnim(
            entries[rnd].animFlip,
            entries[rnd].anim,
            animsBird[Random.Range(0, animsBird.Length)]);

        // Under-title birds move to the title's parent and are shrunk to 0.8; others stay put and
        // grow to 1.2, e.g. a template scale of 1 gives 0.8 or 1.2. The sign set by SetAnim is
        // kept because the factors are positive.
        if (entries[rnd].isUnderTitle) {
            birdObj.transform.SetParent(underTitleTransform);
            birdObj.GetComponent<BirdController>().EnableImageAnim();
            Vector3 current = birdObj.transform.localScale;
            current = current * 0.8f;
            birdObj.transform.localScale = current;
        }
        else {
            Vector3 current = birdObj.transform.localScale;
            current = current * 1.2f;
            birdObj.transform.localScale = current;
        }
    }

    public void SetActiveQuestColliders(bool active)
    {
    }
}
