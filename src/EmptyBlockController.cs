/*
 * Implements the empty-space map tile. It reports itself as empty, not diggable and holding
 * nothing, and ignores writes to those properties. Around it are up to four border strips and four
 * outer corners, each a SpriteRenderer taken from SpritePool on demand and parented to the tile,
 * with layout copied from the matching renderer on Map.EmptyFull. On load, the record's flags
 * decide which pieces are shown, and the record's stored border indices, or fresh random ones from
 * the Map, pick each border's sprite. Flags and indices are written back into the record, so a
 * reload rebuilds the same look. Hiding a piece through SetSprite returns it to the pool, while
 * ToggleBorders only deactivates it.
 */
using UnityEngine;
using System;
using Extentions;

public class EmptyBlockController : BlockController
{
    [System.Serializable]
    public class RandomSprites {
        public int top, left, right, bottom;

        public RandomSprites() {

        }

        public RandomSprites(string value) {
            // Needs at least four comma-separated integers; fewer parts or non-numbers throw.
            var values = value.Split(',');
            top = int.Parse(values[0]);
            left = int.Parse(values[1]);
            right = int.Parse(values[2]);
            bottom = int.Parse(values[3]);
        }
        public override string ToString() {
            return top + "," + left + "," + right + "," + bottom;
        }

    }

    [Header("Borders")]
    public SpriteRenderer topBorder;
    public SpriteRenderer leftBorder;
    public SpriteRenderer rightBorder;
    public SpriteRenderer bottomBorder;
    [Header("Outer corners")]
    public SpriteRenderer leftTopOCorner;
    public SpriteRenderer rightTopOCorner;
    public SpriteRenderer leftBottomOCorner;
    public SpriteRenderer rightBottomOCorner;
    
    protected GameObject containObject;

    [Obsolete("Только через сеттеры!")]
    public GameObject Dino;

    /// <summary>
    /// The flags last applied through SetFlags; SetBorderSprite reads them, so SetSprite must run
    /// before it.
    /// </summary>
    SpriteFlags flags;

    public override bool IsDigable {
        get { return false; }
        set { }
    }
    public override bool IsEmpty {
        get { return true; }
        set { }
    }
    public override bool IsTopDoor {
        get { return false; }
        set { }
    }

    public override GameObject ContainObject {
        get { return null; }
        set{}
    }

    public override bool IsContainItem {
        get {
            return false;
        }
    }
    public override ContainObjectType ContainType {
        get {
            return ContainObjectType.None;
        }
        set {
        }
    }

    void InitBordersList() {

    }

    /// <summary>
    /// Builds a fresh EMPTY, non-diggable record with default position; LoadFromXElement is the
    /// path that also positions and registers the tile.
    /// </summary>
    public override void CreateElement() {
        Element = new DBDataUBlock();
        Element.BlockType = BlockType.EMPTY;
        Element.IsDigable = false;
    }

    public override void UpdateSubFill(float perc)
    {

    }

    public override void UnsetSubFill()
    {

    }

    public override void LoadFromXElement(DBDataUBlock element) {
        // Registers the tile and sets its position before the borders are built.
        base.LoadFromXElement(element);

        Element = element;
        
        string flags = null;
        Sprite sprite=null;

        string rndSprites = Element.RndSprites;
        flags = Element.Flags;

        // Shows or hides the eight pieces and stores the flags that the border step below depends
        // on.
        SetSprite(SFHelper.StringToSpriteFlags(flags));

        // A record without stored indices gets a random set from the Map, which SetBorderSprite
        // then saves into the record.
        if (rndSprites==null || string.IsNullOrEmpty(rndSprites))
        {
            SetBorderSprite(Singleton<Map>.Instance.GetRandomBorderSprites());
        }
        else {
            SetBorderSprite(new EmptyBlockController.RandomSprites(rndSprites));
        }
    }

    public void SetDino(Sprite sprite) {
        // A null sprite only hides an existing dino; none is created.
        if(sprite == null) {
            if(Dino != null) {
                Dino.SetActive(false);
            }
            return;
        }

        if(Dino == null) {
            // Clones the template dino from Map.EmptyFull the first time and copies its local
            // placement, so later calls reuse the same object.
            var dino = Instantiate(Singleton<Map>.Instance.EmptyFull.Dino.gameObject);
            dino.transform.SetParent(transform);
            dino.transform.localPosition = Singleton<Map>.Instance.EmptyFull.Dino.transform.localPosition;
            dino.transform.localScale = Singleton<Map>.Instance.EmptyFull.Dino.transform.localScale;
            Dino = dino;
        }
        Dino.SetActive(true);
        Dino.SetSprite(sprite);
    }

    public void SetBorderSprite(RandomSprites randomSprites) {

        // Only sides whose flag is set get a sprite; the index must lie inside Map.borderSprites
        // or the lookup throws.
        if (SFHelper.TopBorder(flags)) {
            SetSpriteBorder(
                ref topBorder, 
                Singleton<Map>.Instance.EmptyFull.topBorder,
                Singleton<Map>.Instance.borderSprites[randomSprites.top]);
        }

        if (SFHelper.LeftBorder(flags)) {
            SetSpriteBorder(
                ref leftBorder,
                Singleton<Map>.Instance.EmptyFull.leftBorder,
                Singleton<Map>.Instance.borderSprites[randomSprites.left]);
        }

        if (SFHelper.RightBorder(flags)) {
            SetSpriteBorder(
                ref rightBorder,
                Singleton<Map>.Instance.EmptyFull.rightBorder,
                Singleton<Map>.Instance.borderSprites[randomSprites.right]);
        }

        if (SFHelper.BottomBorder(flags)) {

            SetSpriteBorder(
                ref bottomBorder,
                Singleton<Map>.Instance.EmptyFull.bottomBorder,
                Singleton<Map>.Instance.borderSprites[randomSprites.bottom]);
        }


        // All four indices are saved even for sides without a border, so the same picks return if
        // the flags change later.
        Element.RndSprites = randomSprites.ToString();
    }


    void SetSpriteBorder(ref SpriteRenderer border, SpriteRenderer prefab, Sprite sprite) {

        // A null sprite clears the existing renderer's image but keeps the renderer attached.
        if (sprite != null) {

            // Writes the new pooled renderer into the caller's field through ref, so the tile
            // keeps it for later calls.
            if (border == null) { 
                border = SpawnRenderer(prefab);
            }
            border.sprite = sprite;

        } else {

            if (border != null) {
                border.sprite = null;
            }
        }
    }

    public void SetSprite(SpriteFlags flags) {

        // Each piece is shown when its flag is set and otherwise sent back to the pool.
        SetActiveBorder(ref topBorder, Singleton<Map>.Instance.EmptyFull.topBorder, SFHelper.TopBorder(flags));
        SetActiveBorder(ref leftBorder, Singleton<Map>.Instance.EmptyFull.leftBorder, SFHelper.LeftBorder(flags));
        SetActiveBorder(ref rightBorder, Singleton<Map>.Instance.EmptyFull.rightBorder, SFHelper.RightBorder(flags));
        SetActiveBorder(ref bottomBorder, Singleton<Map>.Instance.EmptyFull.bottomBorder, SFHelper.BottomBorder(flags));

        SetActiveBorder(ref leftTopOCorner, Singleton<Map>.Instance.EmptyFull.leftTopOCorner, SFHelper.TopLeftCorner(flags));
        SetActiveBorder(ref rightTopOCorner, Singleton<Map>.Instance.EmptyFull.rightTopOCorner, SFHelper.TopRightCorner(flags));
        SetActiveBorder(ref leftBottomOCorner, Singleton<Map>.Instance.EmptyFull.leftBottomOCorner, SFHelper.BottomLeftCorner(flags));
        SetActiveBorder(ref rightBottomOCorner, Singleton<Map>.Instance.EmptyFull.rightBottomOCorner, SFHelper.BottomRightCorner(flags));
        SetFlags(flags);
    }

    void SetActiveBorder(ref SpriteRenderer border, SpriteRenderer prefab, bool value) {
        if (value) {
            if (border == null) {
                border = SpawnRenderer(prefab);
            }

            SetActive(ref border, true);
        } else {
            // Absent pieces are left alone when their flag is off.
            if (border != null) {
                SetActive(ref border, false);
            }
        }
    }

    SpriteRenderer SpawnRenderer(SpriteRenderer prefab) {
        // Asks the pool for a renderer matching the template's color, sorting order and sorting
        // layer.
        var border = SpritePool.GetSprite(
            prefab.color,
            prefab.sortingOrder,

            prefab.sortingLayerID);
        border.transform.SetParent(transform);

        // Copies the template's local placement and default sprite so the pooled renderer sits and
        // looks like the template piece.
        border.transform.localPosition = prefab.transform.localPosition;
        border.transform.localScale = prefab.transform.localScale;
        border.transform.localRotation = prefab.transform.localRotation;

        border.sprite = prefab.sprite;
        border.gameObject.SetActive(true);

        return border;
    }

    public void SetFlags(SpriteFlags flags) {
        this.flags = flags;
        // Keeps the record in step with the live flags, so saving stores what is shown.
        Element.Flags = SFHelper.SpriteFlagToString(flags);
    }

    public void ToggleBorders(bool active) {
        // Passes false for pooling, so hidden pieces keep their sprites and can be shown again;
        // missing pieces are not created here.
        SetActive(ref topBorder, active, false);
        SetActive(ref leftBorder, active, false);
        SetActive(ref rightBorder, active, false);
        SetActive(ref bottomBorder, active, false);

        SetActive(ref leftTopOCorner, active, false);
        SetActive(ref rightTopOCorner, active, false);
        SetActive(ref leftBottomOCorner, active, false);
        SetActive(ref rightBottomOCorner, active, false);
    }

    void SetActive(ref SpriteRenderer renderer, bool value, bool CanSendToPool = true) {
        if(renderer == null) {
            return;
        }
        if (!value) {
            // Returning to the pool also nulls the caller's field, so the next show spawns a fresh
            // renderer instead of reusing one the pool may hand out elsewhere.
            if (CanSendToPool) {
                SpritePool.DisableObject(renderer);
                renderer = null;
            }
            else {
                renderer.gameObject.SetActive(false);
            }
        }
        else {
            renderer.gameObject.SetActive(true);
        }
    }
}
