/*
 * Turns the dog's height into a depth gauge. Update takes depth as y minus 0.8. It fades the
 * canvas group in below ground and out above ground or while SleepController reports sleeping.
 * Alpha changes by 2 per second, so a full fade takes 0.5 s. From depth 0 to 10 and from 80 on,
 * SetDepth moves only the circle marker; between 10 and 80 the scale and counter strips scroll
 * together.
 */
using UnityEngine;
using UnityEngine.UI;

public class DepthMeter : MonoBehaviour 
{
    public Transform dogTransform;
    public float offsetToGround;

    public RectTransform scalesTransform;
    public RectTransform countersTransform;
    private float scalesTransformH;
    private float countersTransformH;

    public VerticalLayoutGroup[] layouts;
    public LayoutElement[] elements;

    private Vector2 scalesPos;
    private Vector2 countersPos;
    private Vector2 circlePos;

    public RectTransform circle;

    public float PanelHeight;
    public float PanelHeightWithCircleOffset;

    public CanvasGroup canvas;

    bool visible = true;

	// Use this for initialization
	void Start () 
    {
        Canvas.ForceUpdateCanvases();

        // Heights and positions are read after a forced canvas update, so the layout groups have
        // already sized the strips. The cached vectors keep their x, and only y is changed later.
        countersTransformH = countersTransform.rect.height;
        scalesTransformH = scalesTransform.rect.height;
        scalesPos = scalesTransform.anchoredPosition;
        countersPos = countersTransform.anchoredPosition;
        circlePos = circle.anchoredPosition;

        for (int i = 0; i < layouts.Length; i++)
        {
            layouts[i].enabled = false;
        }
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i].enabled = false;
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        float depth = dogTransform.position.y;
        depth -= 0.8f;
        if (InventoryItemsController.IsOpenedOnRightSideNow())
        {
            // Alpha is forced to zero each frame the inventory is open on the right. The fade-in
            // below adds only one frame's step, so the gauge stays nearly hidden until the
            // inventory closes.
            canvas.alpha = 0;
        }

        if (depth > 0 || (SleepController.Instance != null && SleepController.Instance.IsSleeping))
        {
            depth = 0;
            if (visible || canvas.alpha != 0)
            {
                canvas.alpha -= Time.deltaTime * 2f;
                if (canvas.alpha <= 0)
                {
                    canvas.alpha = 0;
                    visible = false;
                }
            }            
        }
        else
        {
            if (!visible || canvas.alpha != 1)
            {
                canvas.alpha += Time.deltaTime * 2f;
                if (canvas.alpha >= 1)
                {
                    visible = true;
                    canvas.alpha = 1; 
                }
            }
        }

        SetDepth(Mathf.Abs(depth));
	}
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            canvas.alpha = 0;
            visible = false;
        }
    }
    private void SetDepth(float depth)
    {
        if (depth <= 10)
        {
            SetUpDepth(depth);
            return;
        }
        else if (depth >= 80)
        {
            SetDownDepth(depth);
            return;
        }

        // The 10–80 range maps linearly. depth/90 − 1/9 is 0 at depth 10 and 7/9 at depth 80, so
        // depth 45 puts the strips at 0.389 of their height.
        scalesPos.y = Mathf.Lerp(0, scalesTransformH, depth/90 - 0.11111111f);
        countersPos.y = scalesPos.y;
        circlePos.y = 0;

        scalesTransform.anchoredPosition = scalesPos;
        countersTransform.anchoredPosition = countersPos;
        circle.anchoredPosition = circlePos;

    }
    private void SetUpDepth(float depth)
    {
        scalesPos.y = 0;
        countersPos.y = 0;
        scalesTransform.anchoredPosition = scalesPos;
        countersTransform.anchoredPosition = countersPos;

        // Depth 0 puts the circle at half of PanelHeightWithCircleOffset, depth 5 at a quarter and
        // depth 10 at 0.
        circlePos.y = Mathf.Lerp(0,PanelHeightWithCircleOffset / 2f, 1.0f - (depth / 10f));
        circle.anchoredPosition = circlePos;
        
        
    }
    private void SetDownDepth(float depth)
    {
        scalesPos.y = scalesTransformH + ((PanelHeight - PanelHeightWithCircleOffset) / 2f) - PanelHeight;
        countersPos.y = scalesPos.y;
        scalesTransform.anchoredPosition = scalesPos;
        countersTransform.anchoredPosition = countersPos;

        // The circle drops from 0 at depth 80 to −PanelHeightWithCircleOffset/2 at depth 90.
        // Mathf.Lerp clamps, so greater depths keep it there.
        circlePos.y = Mathf.Lerp(0, -PanelHeightWithCircleOffset / 2f, (depth - 80f) / 10f);
        circle.anchoredPosition = circlePos;
    }

    
}
