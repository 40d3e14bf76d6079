/*
 * Drives a moving block's visuals. SetRotation, SetScaleX and SetMoveBlockValue update this object
 * and keep its anti-cutoff sprites and inner borders counter-rotated or matched. The Set border
 * methods switch on end caps and inner borders. Awake stores MoveBlock's starting x and schedules
 * a one-off dust effect after dustDelay seconds. OnForceDestroy re-enables the borders of an empty
 * block at this position and has the map refresh the neighbouring blocks.
 */
using UnityEngine;

public class MoveBlockBehaviour : MonoBehaviour
{
    public GameObject MoveBlock;

    public Sprite FullSprite;
    public Sprite HalfSprite;
    public Sprite NullSprite;

    public Sprite[] FillerSprites;
    public SpriteRenderer AntiCutoffT;
    public SpriteRenderer AntiCutoffB;

    public GameObject BorderEndT;
    public GameObject BorderEndB;

    public GameObject InnerLeftTopBorder;
    public GameObject InnerLeftBottomBorder;

    public GameObject dustAnimation;
    public float dustDelay = 1f;
    
    /// <summary>
    /// MoveBlock's local x at Awake. SetMoveBlockValue offsets from it, so value 0.5 with startX
    /// 0.3 places the block at 0.8.
    /// </summary>
    private float startX;

    private void Awake()
    {
        startX = MoveBlock.transform.localPosition.x;
        // Invoke finds ShowDust by name, so renaming that method silently stops the dust.
        Invoke("ShowDust", dustDelay);
    }

    /// <summary>
    /// The angle is written straight into the quaternion's z component rather than used as Euler
    /// degrees. Anti-cutoff sprites and inner borders receive the same quaternion with z negated.
    /// </summary>
    public void SetRotation(float angle)
    {
        var angles = transform.localRotation;
        angles.z = angle;
        transform.localRotation = angles;

        angles.z = -angle;
        AntiCutoffB.transform.localRotation = angles;
        AntiCutoffT.transform.localRotation = angles;

        InnerLeftTopBorder.transform.localRotation = angles;
        InnerLeftBottomBorder.transform.localRotation = angles;
    }

    public void SetScaleX(float scale)
    {
        var scl = transform.localScale;
        scl.x = scale;
        transform.localScale = scl;

        // Both anti-cutoff sprites take this object's whole scale vector, not only its x.
        AntiCutoffB.transform.localScale = scl;
        AntiCutoffT.transform.localScale = scl;
    }

    public void SetMoveBlockValue(float value)
    {
        var pos = MoveBlock.transform.localPosition;
        pos.x = value + startX;
        MoveBlock.transform.localPosition = pos;
    }

    public void SetAntiCutoffTop()
    {
        BorderEndT.SetActive(true);
    }

    public void SetAntiCutoffBottom()
    {
        BorderEndB.SetActive(true);
    }

    public void SetLeftTopInnerBorder()
    {
        InnerLeftTopBorder.SetActive(true);
    }

    public void SetLeftBottomInnerBorder()
    {
        InnerLeftBottomBorder.SetActive(true);
    }

    /// <summary>
    /// Reuses the bottom inner border: its rotation is reset and its whole scale vector negated,
    /// which mirrors it on x and y. Calling this twice flips it back.
    /// </summary>
    public void SetTopLeftInnerBorder()
    {
        InnerLeftBottomBorder.SetActive(true);
        InnerLeftBottomBorder.transform.localRotation = Quaternion.Euler(Vector3.zero);
        InnerLeftBottomBorder.transform.localScale = - InnerLeftBottomBorder.transform.localScale;
    }

    public void SetTopRightInnerBorder()
    {
        InnerLeftTopBorder.SetActive(true);
        InnerLeftTopBorder.transform.localRotation = Quaternion.Euler(Vector3.zero);
        InnerLeftTopBorder.transform.localScale = -InnerLeftTopBorder.transform.localScale;
    }
    
    void ShowDust()
    {
        if (dustAnimation != null)
        {
            GameObject dust = Instantiate(dustAnimation, transform.position, Quaternion.identity);
            dust.SetActive(true);
        }
    }

    public void OnForceDestroy()
    {
        ToggleEmptyBlockBorders(true);
        MapController.Instance.UpdateNeighbourBlocks(transform.position);
    }

    /// <summary>
    /// Acts only when the block at this position reports empty, and then treats it as an
    /// EmptyBlockController.
    /// </summary>
    public void ToggleEmptyBlockBorders(bool enable)
    {
        BlockController bc = MapController.Instance.getBC(transform.position);
        if (bc != null && bc.IsEmpty)
        {
            ((EmptyBlockController)bc).ToggleBorders(enable);
        }
    }
}
