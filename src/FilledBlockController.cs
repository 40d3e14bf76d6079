/*
 * Drives a solid, never-empty map block: its digability, top-row shadow and grass sprites, inner
 * corner fills, its collider, and cutoff materials. Loading from a DBDataUBlock sets digability
 * and, for row 0, picks shadow and grass sprites by column. Corner fill renderers come from
 * SpritePool and are handed back when disabled or on Destroy. Shadow and grass are cloned from
 * templates on Map.Instance.FilledFull. The collider is switched by neighbour checks and dropped
 * for row 0 in Start. SetMaterialForAll records materials, and SetCutoffForMaterialAll and Destroy
 * then drive their _Cutoff.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FilledBlockController : BlockController
{
    public Collider2D collider;
    protected GameObject containObject;
    protected ContainObjectType containType;

    protected Material LastSetMaterial;
    protected Material GrassMaterial;
    private Func<float, float> revertFunc;

    public SpriteRenderer TopShadow;
    public SpriteRenderer TopShadowMask;
    public SpriteRenderer Grass;
    public SpriteRenderer LeftBottomFill;
    public SpriteRenderer LeftTopFill;
    public SpriteRenderer RightBottomFill;
    public SpriteRenderer RightTopFill;

    /// <summary>
    /// Renderers that UnsetSubFill sets back to LastSubfillMaterial.
    /// </summary>
    private readonly List<SpriteRenderer> subfillRenderers = new List<SpriteRenderer>();

    private bool isDigable = true;

    /// <summary>
    /// Materials whose _Cutoff SetCutoffForMaterialAll writes. SetMaterialForAll appends to this
    /// list on each call without clearing it, so it covers every material set so far.
    /// </summary>
    protected List<Material> UpdateMaterialList = new List<Material>(2);

    #region Properties

    #region Overrides of BlockController

    /// <summary>
    /// Setting the flag also copies it into Element, so the block's data record matches the
    /// component.
    /// </summary>
    public override bool IsDigable
    {
        get { return isDigable; }
        set
        {
            isDigable = value;
            Element.IsDigable = isDigable;
        }
    }


    /// <summary>
    /// A filled block is never empty and never a top door; assignments to these properties are
    /// ignored.
    /// </summary>
    public override bool IsEmpty
    {
        get { return false; }
        set { }
    }

    public override bool IsTopDoor
    {
        get { return false; }
        set { }
    }

    public override GameObject ContainObject
    {
        get { return containObject; }
        set { containObject = value; }
    }

    public override bool IsContainItem
    {
        get { return containObject != null; }
    }

    public override ContainObjectType ContainType
    {
        get { return containType; }
        set { containType = value; }
    }

    #endregion

    #endregion

    #region Methods

    #region Overrides of BlockController

    public override void LoadFromXElement(DBDataUBlock element)
    {
        base.LoadFromXElement(element);

        IsDigable = element.IsDigable;


        // Only row 0 gets top decoration. The column number modulo each sprite array's length
        // picks the sprite; with 3 sprites, column 7 uses index 1, so neighbouring columns differ.
        if (Position.y == 0)
        {
            SetTopShadow((int) Position.x % Singleton<MapController>.Instance.TopShadowSprites.Length);
            SetGrass((int) Position.x % Singleton<MapController>.Instance.TopGrassSprites.Length);
        }
    }

    public void SetTopShadow(int index)
    {
        // A negative index hides any existing shadow and changes nothing else, collider included.
        if (index < 0)
        {
            if (TopShadow != null)
            {
                TopShadow.gameObject.SetActive(false);
            }
            return;
        }

        // The shadow is cloned on first use from the FilledFull template, copying its local
        // position and scale under this block.
        if (TopShadow == null)
        {
            var newShadow = Instantiate(Map.Instance.FilledFull.TopShadow.gameObject);
            newShadow.transform.SetParent(transform);
            newShadow.transform.localPosition = Map.Instance.FilledFull.TopShadow.transform.localPosition;
            newShadow.transform.localScale = Map.Instance.FilledFull.TopShadow.transform.localScale;

            TopShadow = newShadow.GetComponent<SpriteRenderer>();
        }
        TopShadow.gameObject.SetActive(true);

        // The box becomes 1.12 high with its centre 0.06 up, so its bottom stays at -0.5 while its
        // top rises to 0.62.
        if (collider != null)
        {
            (collider as BoxCollider2D).size = new Vector2(1.0f, 1.12f);
            (collider as BoxCollider2D).offset = new Vector2(0.0f, 0.06f);
        }

        TopShadow.sprite = MapController.Instance.TopShadowSprites[index];
        // The mask always mirrors the shadow's sprite.
        TopShadowMask.sprite = TopShadow.sprite;
    }

    public void SetGrass(int index)
    {
        // Follows SetTopShadow: a negative index hides the grass, which SetMaterialForAll uses
        // with -1; otherwise the grass is cloned on first use and given the indexed sprite.
        if (index < 0)
        {
            if (Grass != null)
            {
                Grass.gameObject.SetActive(false);
            }
            return;
        }

        if (Grass == null)
        {
            var newGrass = Instantiate(Map.Instance.FilledFull.Grass.gameObject);
            newGrass.transform.SetParent(transform);
            newGrass.transform.localPosition = Map.Instance.FilledFull.Grass.transform.localPosition;
            newGrass.transform.localScale = Map.Instance.FilledFull.Grass.transform.localScale;

            Grass = newGrass.GetComponent<SpriteRenderer>();
        }
        Grass.gameObject.SetActive(true);

        Grass.sprite = MapController.Instance.TopGrassSprites[index];
    }

    public void SetLeftBottomFill(bool active)
    {
        SetFill(ref LeftBottomFill, Map.Instance.FilledFull.LeftBottomFill, active);
    }

    public void SetLeftTopFill(bool active)
    {
        SetFill(ref LeftTopFill, Map.Instance.FilledFull.LeftTopFill, active);
    }

    public void SetRightBottomFill(bool active)
    {
        SetFill(ref RightBottomFill, Map.Instance.FilledFull.RightBottomFill, active);
    }

    public void SetRightTopFill(bool active)
    {
        SetFill(ref RightTopFill, Map.Instance.FilledFull.RightTopFill, active);
    }

    /// <summary>
    /// sr is passed by ref so the pooled renderer, or null after release, is written back into the
    /// corner field. Enabling takes a renderer from SpritePool with the template's colour and
    /// sorting, then copies its local transform and sprite; later enables reuse it. Disabling
    /// returns it to the pool and clears the field, so the next enable fetches another one.
    /// </summary>
    private void SetFill(ref SpriteRenderer sr, SpriteRenderer prefab, bool value)
    {
        if (value)
        {
            if (sr == null)
            {
                sr = SpritePool.GetSprite(prefab.color, prefab.sortingOrder, prefab.sortingLayerID);
                sr.transform.SetParent(transform);
                sr.transform.localPosition = prefab.transform.localPosition;
                sr.transform.localScale = prefab.transform.localScale;
                sr.transform.localRotation = prefab.transform.localRotation;
                sr.sprite = prefab.sprite;
            }
            sr.gameObject.SetActive(true);
        }
        else
        {
            if (sr != null)
            {
                SpritePool.DisableObject(sr);
                sr = null;
            }
        }
    }

    public override void UpdateSubFill(float perc)
    {
        // The input is shifted up by 0.15 before revertFunc maps it to the cutoff; for perc 0.5,
        // revertFunc receives 0.65.
        perc = perc + 0.15f;
        if (CurrentSubfillMaterial != null)
            CurrentSubfillMaterial.SetFloat("_Cutoff", revertFunc(perc));
    }

    /// <summary>
    /// Each inner corner fill shows only when both neighbours forming that corner exist and are
    /// empty; the top-left fill, for instance, needs empty left and up blocks.
    /// </summary>
    public void UpdateInnerCorners()
    {
        Vector3 pos = transform.position;

        BlockController upBlock = MapController.Instance.GetNeighbour(pos, Direction.Up);
        BlockController downBlock = MapController.Instance.GetNeighbour(pos, Direction.Down);
        BlockController leftBlock = MapController.Instance.GetNeighbour(pos, Direction.Left);
        BlockController rightBlock = MapController.Instance.GetNeighbour(pos, Direction.Right);

        SetFill(ref LeftTopFill, Map.Instance.FilledFull.LeftTopFill, leftBlock != null && leftBlock.IsEmpty && upBlock != null && upBlock.IsEmpty);
        SetFill(ref RightTopFill, Map.Instance.FilledFull.RightTopFill, rightBlock != null && rightBlock.IsEmpty && upBlock != null && upBlock.IsEmpty);
        SetFill(ref LeftBottomFill, Map.Instance.FilledFull.LeftBottomFill, leftBlock != null && leftBlock.IsEmpty && downBlock != null && downBlock.IsEmpty);
        SetFill(ref RightBottomFill, Map.Instance.FilledFull.RightBottomFill, rightBlock != null && rightBlock.IsEmpty && downBlock != null && downBlock.IsEmpty);

        // Row 0 blocks have no collider after Start, so only their fills are updated.
        if (collider == null) return;
        // The collider is on only when all four neighbours exist and at least one of them is
        // empty; any missing neighbour turns it off.
        collider.enabled = !(upBlock == null || downBlock == null || leftBlock == null || rightBlock == null) && (upBlock.IsEmpty || downBlock.IsEmpty || rightBlock.IsEmpty || leftBlock.IsEmpty);
    }


    public override void UnsetSubFill()
    {
        if (subfillRenderers.Count > 0)
        {
            foreach (var rend in subfillRenderers)
            {
                rend.material = LastSubfillMaterial;
            }
        }
    }

    public void SetMaterialForAll(Material material, Material grassMaterial, bool disableGrass)
    {
        // .material gives this renderer its own material instance. Active children other than the
        // one named Grass share the passed material instead.
        GetComponent<SpriteRenderer>().material = material;
        LastSetMaterial = material;
        GrassMaterial = grassMaterial;

        SpriteRenderer[] subsprites = GetComponentsInChildren<SpriteRenderer>();
        foreach (var sprite in subsprites)
        {
            if (sprite.gameObject.activeInHierarchy && sprite.name != "Grass")
            {
                sprite.sharedMaterial = material;
            }
        }
        // Recorded so later cutoff changes reach this material.
        UpdateMaterialList.Add(material);

        if (Grass != null)
        {
            // With disableGrass, the grass is hidden and its material is neither set nor recorded.
            if (disableGrass)
            {
                SetGrass(-1);
            }
            else
            {
                Grass.sharedMaterial = grassMaterial;
                UpdateMaterialList.Add(grassMaterial);
            }
        }
    }

    public void DisableSpriteRenderer()
    {
        GetComponent<SpriteRenderer>().enabled = false;
    }    

    public void SetCutoffForMaterialAll(float cutoff)
    {
        // One cutoff value goes to every recorded material, block and grass alike.
        foreach (var material in UpdateMaterialList)
        {
            material.SetFloat("_Cutoff", cutoff);
        }
    }

    public override void Destroy()
    {
        // Frees this block's cell in the pathfinding grid at its integer position before any
        // teardown.
        CellPathfind.Instance.SetEmpty((int)Position.x, (int)Position.y);

        // Runs only after SetMaterialForAll has set a material; it writes cutoff 1 to every
        // recorded material.
        if (LastSetMaterial)
        {
            SetCutoffForMaterialAll(1f); //возвращаем назад material
        }

        // Corner fills, grass and stones go back to SpritePool before the base teardown runs.
        SpritePool.DisableObject(LeftBottomFill);
        SpritePool.DisableObject(LeftTopFill);
        SpritePool.DisableObject(RightBottomFill);
        SpritePool.DisableObject(RightTopFill);
        SpritePool.DisableObject(Grass);
        SpritePool.DisableObject(Stones);

        base.Destroy();
    }

    public override void CreateElement()
    {
        // Builds fresh save data from the current state, tagged as a FILL block.
        Element = new DBDataUBlock();
        Element.IsDigable = IsDigable;
        Element.BlockType = BlockType.FILL;
        Element.IsFloorFall = IsFloorFall;
    }

    #endregion

    public void EnableColliders()
    {
        if (collider != null)
        {
            collider.enabled = true;
        }
    }

    public void DisableColliders()
    {
        if (collider != null)
        {
            collider.enabled = false;
        }
    }

    #region Monobehaviour

    private void Start()
    {
        transform.parent = MapController.Instance.ParentInHierarchy.transform;

        // Row 0 blocks lose their collider: it is disabled and the reference cleared, so
        // EnableColliders, DisableColliders and UpdateInnerCorners leave it alone from then on.
        if (Position.y == 0)
        {
            DisableColliders();
            collider = null;
        }
    }

    private void OnDestroy()
    {
        // For row 0, reports false for this column's top collider info, skipped when the map
        // instance is null.
        if (Position.y == 0 && MapController.Instance != null)
        {
            MapController.Instance.UpdateTopCollidersInfo((int) Position.x, false);
        }
    }

    #endregion

    /// <summary>
    /// Scans the eight surrounding cells and enables the collider if any of them is missing, empty,
    /// or throws while being checked; otherwise it disables the collider. Cells with x outside 0 to
    /// MAP_WIDTH-1, with y above 0, or with y at or past MAP_HEIGTH are skipped and do not count.
    /// </summary>
    public override void CheckNeighbours()
    {
        bool neededToEnableCollider = false;
        
        for (var i = -1; i <= 1; i++)
        {
            for (var j = -1; j <= 1; j++)
            {
                if (i == 0 && j == 0) continue;
                if (i + Position.x < 0 || j + Position.y > 0 || i + Position.x >= MapController.MAP_WIDTH || j + Position.y >= MapController.MAP_HEIGTH) continue;
                var n = MapController.Instance.getBC(
                    new Vector2(Position.x + i, Position.y + j));

                if (n == null)
                {
                    neededToEnableCollider = true;
                    // The first hit ends both loops, because the outer loop checks the same flag.
                    break;
                }
                try
                {
                    // Plain assignment suffices here because the scan stops as soon as the flag
                    // becomes true.
                    neededToEnableCollider = n.IsEmpty;
                    if (neededToEnableCollider)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                    neededToEnableCollider = true;
                    break;
                }
            }

            if (neededToEnableCollider)
                break;
        }


        if (neededToEnableCollider)
        {
            EnableColliders();
        }
        else
        {
            DisableColliders();
        }
    }

    public override void FloorDestroy()
    {
        base.FloorDestroy();

        // The coroutine belongs to this component and calls CorrectDestroy after a two-second
        // wait.
        StartCoroutine(DestroyFloorAnim());
    }

    System.Collections.IEnumerator DestroyFloorAnim()
    {
        yield return new WaitForSeconds(2);

        CorrectDestroy();
    }

    public void CorrectDestroy()
    {
        // Hands removal to MapController.ExplodeZone, passing this block's world position.
        MapController.Instance.ExplodeZone(0, transform.position, false, false, null, false, false, false, true);
    }

    #endregion
}
