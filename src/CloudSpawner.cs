/*
 * Fills three parallax layers with cloud sprites at start and scrolls them every frame. Once a
 * cloud's world x falls below minValue, it moves back to maxValue with a new height and a random
 * sprite. Front clouds go to the layer between trees and mountains. Back clouds are split at
 * random between that rear layer and the far-mountain layer. The backClouds and normalClouds lists
 * hold every spawned renderer and drive the scrolling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloudSpawner : MonoBehaviour
{
    public GameObject prefab;
    public float speedNormal;
    public float speedBack;
    public int orderTree;
    public int orderTreeBack;
    public int orderMountainBack;
    public float maxValue = 60.0f;
    public float minValue = -10.0f;
    public List<SpriteRenderer> backClouds;
    public List<SpriteRenderer> normalClouds;

    public float createCoolDown;
    public int cloudNormalCount;
    public Sprite[] frontSprites;
    public Sprite[] backSprites;
    Color whiteColor = Color.white;

    public Transform parallaxLayerBeetweenTreeAndMountains =
        null;

    public Transform parallaxLayerBeetweenTreeAndMountainsBack =
        null;

    public Transform parallaxLayerFarMountains =
        null;

    public float ymin;
    public float yMax;

    float xStepRandomOffset;

    private void Start()
    {
        CreateRandomClouds();
    }

    /// <summary>
    /// Every spawned cloud joins one of the two lists, so Update moves it from then on.
    /// </summary>
    Transform CreateCloud(bool back)
    {
        GameObject go = Instantiate(prefab);
        if (back)
        {
            backClouds.Add(go.GetComponent<SpriteRenderer>());
        }
        else
            normalClouds.Add(go.GetComponent<SpriteRenderer>());

        return go.transform;
    }

    Sprite GetRandomSprite(bool back)
    {
        return back ? backSprites[Random.Range(0, backSprites.Length)] : frontSprites[Random.Range(0, frontSprites.Length)];
    }

    void Update()
    {
        // Movement is applied to local position but the wrap test reads world position, so a
        // parent layer's own offset shifts where wrapping happens.
        for (int i = 0; i < backClouds.Count; i++)
        {
            Vector3 pos = backClouds[i].transform.localPosition;
            pos.x += speedBack * Time.deltaTime;
            backClouds[i].transform.localPosition = pos;
            if (backClouds[i].transform.position.x < minValue)
            {
                backClouds[i].transform.position = new Vector3(maxValue + Random.Range(-xStepRandomOffset, xStepRandomOffset), Random.Range(ymin, yMax), backClouds[i].transform.localPosition.z);
                backClouds[i].sprite = GetRandomSprite(true);
            }
        }

        for (int i = 0; i < normalClouds.Count; i++)
        {
            Vector3 pos = normalClouds[i].transform.localPosition;
            pos.x += speedNormal * Time.deltaTime;
            normalClouds[i].transform.localPosition = pos;
            if (normalClouds[i].transform.position.x < minValue)
            {
                normalClouds[i].transform.position = new Vector3(maxValue + Random.Range(-xStepRandomOffset, xStepRandomOffset), Random.Range(ymin, yMax), normalClouds[i].transform.localPosition.z);
                normalClouds[i].sprite = GetRandomSprite(false);
            }
        }
    }

    IEnumerator CreateTimer()
    {
        while (true)
        {
            CreateClouds();
            yield return new WaitForSeconds(createCoolDown);
        }
    }

    void CreateRandomClouds()
    {
        // Front clouds are spread from 0 to maxValue in equal slots. With maxValue 60 and 6
        // clouds, each slot is 10 wide, so cloud 2 lands near its spawn x plus 20, within 5 either
        // way. A count of zero makes no clouds.
        float slotWidth = maxValue / cloudNormalCount;
        float jitter = slotWidth * 0.5f;
        for (int i = 0; i < cloudNormalCount; i++)
        {
            Transform newGo = CreateCloud(false);
            newGo.position = new Vector3(newGo.position.x + slotWidth * i - Random.Range(-jitter, jitter), Random.Range(ymin, yMax), newGo.position.z);
            // World position is set before parenting, and SetParent keeps it by default.
            newGo.SetParent(parallaxLayerBeetweenTreeAndMountains);
            var spriteRenderer = newGo.GetComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder = orderTree;
            spriteRenderer.color = new Color(whiteColor.r, whiteColor.g, whiteColor.b, 1.0f);
            spriteRenderer.sprite = GetRandomSprite(false);
        }

        for (int i = 0; i < cloudNormalCount; i++)
        {
            Transform newGo = CreateCloud(true);
            newGo.position = new Vector3(newGo.position.x + slotWidth * i + Random.Range(-jitter, jitter), Random.Range(ymin, yMax), newGo.position.z);
            // Random.Range with int arguments excludes the upper bound, so rand is 0 or 1 and each
            // layer gets about half the back clouds. Far-mountain clouds are drawn at 0.7 alpha.
            int rand = Random.Range(0, 2);
            SpriteRenderer spriteRenderer = newGo.GetComponent<SpriteRenderer>();
            if (rand == 1)
            {
                newGo.SetParent(parallaxLayerBeetweenTreeAndMountainsBack);
                spriteRenderer.sortingOrder = orderTreeBack;
                spriteRenderer.color = new Color(whiteColor.r, whiteColor.g, whiteColor.b, 1.0f);
            }
            else
            {
                newGo.SetParent(parallaxLayerFarMountains);
                spriteRenderer.sortingOrder = orderMountainBack;
                spriteRenderer.color = new Color(whiteColor.r, whiteColor.g, whiteColor.b, 0.7f);
            }
            spriteRenderer.sprite = GetRandomSprite(true);
        }
    }

    /// <summary>
    /// Adds one back and one front cloud, which Update scrolls from the prefab's own placement.
    /// CreateTimer calls this every createCoolDown seconds.
    /// </summary>
    void CreateClouds()
    {
        CreateCloud(true);
        CreateCloud(false);
    }
}
