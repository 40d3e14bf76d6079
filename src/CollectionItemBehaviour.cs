/*
 * Shows one collection slot. It swaps between the placeholder sprite captured in Awake and the
 * item sprite given by SetItem, and rescales through ImageAutoScaler after each swap.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CollectionItemBehaviour : MonoBehaviour
{
    public Image Item;
    public GameObject Light;
    [HideInInspector]
    public Guid Guid;

    private bool _collected;
    private Sprite defaultSprite;
    private Sprite itemSprite;
    private ImageAutoScaler scaler;

    [HideInInspector]
    public bool Collected
    {
        get
        {
            return _collected;
        }
        set
        {
            // Clearing also turns the light off; setting true leaves the light as it is.
            if (value == false)
            {
                Light.SetActive(false);
                if (defaultSprite)
                {
                    Item.sprite = defaultSprite;
                    scaler.Scale();
                }
            }
            else
            {
                if (itemSprite)
                {
                    Item.sprite = itemSprite;
                    scaler.Scale();
                }
            }
            _collected = value;
        }
    }

    void Awake()
    {
        // Must run before any Collected change, since the placeholder sprite and the scaler are
        // read here.
        defaultSprite = Item.sprite;
        scaler = Item.GetComponent<ImageAutoScaler>();
    }

    public void SetItem(Sprite sprite, Guid guid)
    {
        itemSprite = sprite;
        Guid = guid;
    }
}
