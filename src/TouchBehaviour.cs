using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The touch area over the game field. A drag gives the dog's direction: left, right, up or down,
/// whichever way the finger has moved most from where it went down; a release gives Undefined.
/// </summary>
public class TouchBehaviour : Singleton<TouchBehaviour>, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>A finger is down on the touch area.</summary>
    public static bool downed;

    /// <summary>A pressure (force) touch is held; the stand-in's is the secondary mouse button.</summary>
    public static bool PRESSURE_TOUCH;

    /// <summary>Raised with the old and the new direction whenever the direction changes.</summary>
    public event Action<Direction, Direction> OnDirectionChange;

    /// <summary>The swipe: from where the finger went down to where it is now.</summary>
    public Vector2 delta;

    private Direction direction = Direction.Undefined;

    public TouchBehaviour()
    {
        Instance = this;
    }

    public bool IsPressed
    {
        get { return downed; }
    }

    void Update()
    {
        PRESSURE_TOUCH = Input.GetMouseButton(1);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        downed = true;
        delta = Vector2.zero;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        delta = eventData.position - eventData.pressPosition;
        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            SetDirection(delta.x > 0 ? Direction.Right : Direction.Left);
        else
            SetDirection(delta.y > 0 ? Direction.Up : Direction.Down);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Release();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Release();
    }

    // IsPressed is already false when the listeners hear of the stop.
    void Release()
    {
        downed = false;
        SetDirection(Direction.Undefined);
        delta = Vector2.zero;
    }

    void SetDirection(Direction value)
    {
        if (value == direction)
            return;
        Direction old = direction;
        direction = value;
        if (OnDirectionChange != null)
            OnDirectionChange(old, value);
    }
}
