/*
 * Manages a top-door block: its hole sprite and edge pieces, which show how it joins neighbouring
 * top doors, and a set of colliders that can be switched off so objects pass through.
 * SetHoleSprite picks the sprite and x offset from the left and right neighbours. It also calls
 * UpdateColliders, which swaps rotated edge colliders for unrotated ones wherever a neighbour is a
 * top door too. UpdateHoleSprite spreads this refresh along the whole contiguous run of top doors.
 * Solid colliders turn off on trigger entry or DisableColliderUntilDrop, and back on at trigger
 * exit or once the tracked object is two units below.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TopBlockController : EmptyBlockController, ITriggerListener
{
    public Sprite LeftHoleSprite;
    public Sprite RightHoleSprite;
    public Sprite SingleHoleSprite;
    public Sprite FullHoleSprite;

    /// <summary>
    /// Local x of the hole sprite for each shape, applied by SetHoleSprite.
    /// </summary>
    private const float leftHoleX = -0.28f;
    private const float singleHoleX = -0.0806f;
    private const float rightHoleX = 0.15f;
    private const float fullHoleX = -0.015f;

    public Collider2D[] colliders;
    public Collider2D leftCollider;
    public Collider2D rightCollider;
    public Collider2D rightColliderWithoutRotation;
    public Collider2D leftColliderWithoutRotation;

    /// <summary>
    /// Obsolete marks direct use of these objects; callers are expected to go through the
    /// SetHoleEdge, SetHoleSprite and SetHolePosition setters.
    /// </summary>
    [Obsolete("Только через сеттеры!")]
    public GameObject HoleEdgeLeft;
    [Obsolete("Только через сеттеры!")]
    public GameObject HoleEdgeRight;
    [Obsolete("Только через сеттеры!")]
    public GameObject Hole;

    /// <summary>
    /// Last requested collider state, reapplied by UpdateColliders after it swaps colliders.
    /// </summary>
    private bool disabledColliders;


    public void SetHoleEdgeLeft(bool active)
    {
        HoleEdgeLeft.SetActive(active);
    }

    public void SetHoleEdgeRight(bool active)
    {
        HoleEdgeRight.SetActive(active);
    }

    /// <summary>
    /// A null sprite hides the hole; otherwise the hole is shown with the given sprite.
    /// </summary>
    public void SetHoleSprite(Sprite sprite)
    {
        if (sprite == null)
        {
            Hole.SetActive(false);
        }
        else
        {
            Hole.SetActive(true);

            GameObjectExtension.SetSprite(Hole, sprite);
        }
    }

    public void SetHolePosition(Vector2 position)
    {
        Hole.transform.localPosition = position;
    }

    #region Overrides of BlockController

    public override bool IsTopDoor
    {
        get { return true; }
        set { }
    }

    #endregion

    #region Overrides of EmptyBlockController

    public override void CreateElement()
    {
        base.CreateElement();
    }

    public override void LoadFromXElement(DBDataUBlock element)
    {
        base.LoadFromXElement(element);
    }

    #endregion

    /// <summary>
    /// If the left neighbour is a top door, leftColliderWithoutRotation takes the rotated left
    /// collider's slot in colliders and that collider's object is destroyed. Clearing leftCollider
    /// makes the swap happen only once. The right side works the same way unless lookingOnlyLeft is
    /// set, in which case the method returns before the stored enabled state is reapplied.
    /// </summary>
    public void UpdateColliders(bool lookingOnlyLeft, bool whenDigToopDoor = false)
    {
        var mapController = MapController.Instance;

        BlockController right = mapController.getBC(Position + Vector2.right);
        BlockController left = mapController.getBC(Position - Vector2.right);

        //Костыль для коллайдеров
        if (left != null && left.IsTopDoor && leftCollider != null)
        {
            Collider2D[] tempColliders = new Collider2D[colliders.Length];
            // Read before the swap so the replacement copies the active state of the first
            // collider's object.
            bool cstateActive = colliders[0].gameObject.activeInHierarchy;

            int index = 0;

            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i] != leftCollider)
                {
                    tempColliders[index] = colliders[i];
                }
                else
                {
                    tempColliders[index] = leftColliderWithoutRotation;
                }
                index++;
            }
            colliders = tempColliders;

            leftColliderWithoutRotation.gameObject.SetActive(cstateActive);
            Destroy(leftCollider.gameObject);
            leftCollider = null;
        }


        if (lookingOnlyLeft) return;


        if (right != null && right.IsTopDoor && rightCollider != null)
        {
            Collider2D[] tempColliders = new Collider2D[colliders.Length];

            int index = 0;
            bool cstateActive = colliders[0].gameObject.activeInHierarchy;

            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i] != rightCollider)
                {
                    tempColliders[index] = colliders[i];
                }
                else
                {
                    tempColliders[index] = rightColliderWithoutRotation;
                }
                index++;
            }


            rightColliderWithoutRotation.gameObject.SetActive(cstateActive);
            colliders = tempColliders;
            Destroy(rightCollider.gameObject);
            rightCollider = null;
        }      
        

        // Reapplying the stored state makes a swapped-in collider match the others.
        if (disabledColliders)
        {
            DisableCollider();
        }
        else
        {
            EnableCollider();
        }
    }

    /// <summary>
    /// Polls every 0.1 s until the object is more than two units below this block, then restores
    /// the colliders; that is the loop's only exit.
    /// </summary>
    IEnumerator UntilDropCheck(GameObject untilDropCheckItem)
    {
        while (true)
        {
            if (untilDropCheckItem.transform.position.y < transform.position.y - 2)
            {
                EnableCollider();
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Entering the trigger switches the solid colliders off, and leaving it switches them back on.
    /// </summary>
    public void Triggered(string name)
    {
        if (IsTopDoor)
        {
            DisableCollider();
        }
    }

    public void Detriggered(string name)
    {
        if (IsTopDoor)
        {
            EnableCollider();
        }
    }
    
    /// <summary>
    /// Switches the colliders off now and leaves the coroutine watching the given object until it
    /// has dropped below.
    /// </summary>
    public void DisableColliderUntilDrop(GameObject player)
    {
        DisableCollider();
        StartCoroutine(UntilDropCheck(player)); // запускаю проверку, должен ли откзаться коллайдер
    }

    /// <summary>
    /// Only non-trigger colliders are switched; trigger colliders stay enabled.
    /// </summary>
    public void DisableCollider()
    {
        disabledColliders = true;
        foreach (Collider2D collider in colliders)
        {
            if (!collider.isTrigger)
            {
                collider.enabled = false;
            }
        }
    }

    public void EnableCollider()
    {
        disabledColliders = false;
        foreach (Collider2D col in colliders)
        {
            if (!col.isTrigger)
            {
                col.enabled = true;
            }
        }
    }

    public void SetHoleSprite()
    {
        var mapController = MapController.Instance;
        if (mapController != null)

        {
            BlockController right = mapController.getBC(Position + Vector2.right);
            BlockController left = mapController.getBC(Position - Vector2.right);

            UpdateColliders(false);

            // Unity's object truth test treats a missing or destroyed neighbour as false, so an
            // edge shows on each side without a top door.
            SetHoleEdgeLeft(!(left && left.IsTopDoor));
            SetHoleEdgeRight(!(right && right.IsTopDoor));

            // A top door on both sides gives the full sprite. A top door only on the left means
            // this block ends the run on the right, so it gets RightHoleSprite, and the reverse
            // case gets LeftHoleSprite. A lone door gets the single sprite.
            if (left && right && left.IsTopDoor && right.IsTopDoor)
            {
                SetHoleSprite(FullHoleSprite);
                // The Vector3 is converted to the Vector2 parameter, so only x and the hole's
                // current y take effect.
                SetHolePosition(new Vector3(fullHoleX, Hole.transform.localPosition.y, Hole.transform.localPosition.y));
            }
            else if (left && left.IsTopDoor)
            {
                SetHoleSprite(RightHoleSprite);
                SetHolePosition(new Vector3(rightHoleX, Hole.transform.localPosition.y, Hole.transform.localPosition.y));
            }
            else if (right && right.IsTopDoor)
            {
                SetHoleSprite(LeftHoleSprite);
                SetHolePosition(new Vector3(leftHoleX, Hole.transform.localPosition.y, Hole.transform.localPosition.y));
            }
            else
            {
                SetHoleSprite(SingleHoleSprite);
                SetHolePosition(new Vector3(singleHoleX, Hole.transform.localPosition.y, Hole.transform.localPosition.y));
            }
        }
    }

    /// <summary>
    /// Проверить соседа справа, соседа слева. Обновить все коллайдеры. Обновить спрайты дыр.
    /// </summary>
    public void UpdateHoleSprite()
    {
        if (IsTopDoor)
        {
            MapController mapController = MapController.Instance;

            if (mapController != null)
            {
                SetHoleSprite();

                //Обновление справа
                TopBlockController rTopBlockController;
                // Walks right one cell at a time, refreshing each top door until a cell is not a
                // TopBlockController top door. For a run at x 3 to 6 started from 4, this updates
                // 5 and 6, and the left walk then updates 3.
                Vector2 position = Position + Vector2.right;
                rTopBlockController = mapController.getBC(position) as TopBlockController;

                while (rTopBlockController != null && rTopBlockController.IsTopDoor)
                {
                    rTopBlockController.SetHoleSprite();
                    position += Vector2.right;
                    rTopBlockController = mapController.getBC(position) as TopBlockController;
                }

                //Обновление слева
                TopBlockController lTopBlockController;
                Vector2 leftPosition = Position - Vector2.right;
                lTopBlockController = mapController.getBC(leftPosition) as TopBlockController;

                while (lTopBlockController != null && lTopBlockController.IsTopDoor)
                {
                    lTopBlockController.SetHoleSprite();
                    leftPosition -= Vector2.right;
                    lTopBlockController = mapController.getBC(leftPosition) as TopBlockController;
                }
            }
        }
    }
}
