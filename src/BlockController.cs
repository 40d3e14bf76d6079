/*
 * Abstract base for one map tile: it keeps the tile's database record, its grid position and its
 * sprite renderer, and declares the block properties subclasses must define. Awake puts the tile
 * under the map's hierarchy parent. LoadFromXElement binds a record, moves the tile and registers
 * it with the Map at a mirrored row index. SetPosition writes the position back into the record,
 * so Element must be set before it runs. Destroy queues saved records for deletion in DBController
 * before removing the GameObject.
 */
using UnityEngine;
using System;

public abstract class BlockController : MonoBehaviour
{
    private SpriteRenderer _sr;
    public DBDataUBlock Element { get; set; }

    public Vector2 Position { get; protected set; }

    /// <summary>
    /// Lazily fetches and caches the renderer; Unity's null check re-fetches it if the cached
    /// component was destroyed.
    /// </summary>
    public SpriteRenderer sr {
        get {
            if (!_sr) {
                _sr = GetComponent<SpriteRenderer>();
            }
            return _sr;
        }
    }

    public bool IsFloorFall;
    public bool _isThicket;
    public bool IsThicket {
        get { return _isThicket; }
        set { _isThicket = value; }
    }
    [Obsolete("Только через сеттеры!")]
    public SpriteRenderer Stones;

    /// <summary>
    /// Previous and current materials for the sub-fill effect, for subclasses that implement
    /// UpdateSubFill.
    /// </summary>
    protected Material LastSubfillMaterial;
    protected Material CurrentSubfillMaterial;

    public abstract bool IsDigable { get; set; }
    public abstract bool IsEmpty { get; set; }
    public abstract bool IsTopDoor { get; set; }

    public abstract GameObject ContainObject { get; set; }
    public abstract bool IsContainItem { get; }
    public abstract ContainObjectType ContainType { get; set; }

    void Awake() {
        transform.parent = Singleton<MapController>.Instance.ParentInHierarchy.transform;
    }
    public virtual void SetLayerBorder(Sprite sprite, Color color) {
        // Adds a new child sprite on the "Overmap" layer, half a unit below the tile centre, each
        // time it is called.
        var go = new GameObject();
        var spriteRender = go.AddComponent<SpriteRenderer>();
        spriteRender.sprite = sprite;
        spriteRender.color = color;
        spriteRender.sortingLayerName = "Overmap";
        spriteRender.sortingOrder = 0;
        var tr = go.transform;
        tr.SetParent(transform);
        tr.localScale = Vector3.one;
        tr.localPosition = new Vector3(0, -0.5f);
    }
    public virtual void LoadFromXElement(DBDataUBlock element) {
        Element = element;

        Vector2 pos = new Vector2(Element.PositionX, Element.PositionY);

        SetPosition(pos);
        // The Map uses the negated y, e.g. a record at (4, -7) registers at column 4, row 7.
        Singleton<Map>.Instance.SetBlockController((int)pos.x, -(int)pos.y, this);
    }
    public abstract void CreateElement();
    public virtual void CheckNeighbours() {
    }

    public abstract void UpdateSubFill(float perc);
    public abstract void UnsetSubFill();

    public string GetSpriteName() {
        if (sr && sr.sprite) {
            return sr.sprite.name;
        }
        return string.Empty;
    }

    public virtual void Destroy() {
        // Only records with a positive OID are queued, so tiles never saved are simply dropped.
        if (Element != null && Element.OID > 0)
            Singleton<DBController>.Instance.AddToDeletableList(Element);

        Destroy(gameObject);
    }

    public virtual void SetPosition(Vector2 position) {
        transform.position = position;
        Position = position;
        // Truncates to int before storing, e.g. 2.9 is saved as 2.
        Element.PositionX = (int)position.x;
        Element.PositionY = (int)position.y;
    }

    public virtual void SetSprite(Sprite sprite) {
        if (sr)
            sr.sprite = sprite;
    }

    public virtual void SetStones(Sprite sprite, Color? color = null) {
        // A null color keeps the stones' current tint.
        if (color == null) {
            color = Stones.color;
        }
        if(sprite == null) {
            Stones.gameObject.SetActive(false);

        } else {
            Stones.gameObject.SetActive(true);
            Stones.sprite = sprite;

            Stones.color = color.Value;
        }
    }

    public virtual void FloorDestroy() {
        // Only clears the flag the first time; later calls return early.
        if (!IsFloorFall)
            return;

        IsFloorFall = false;
    }
}
