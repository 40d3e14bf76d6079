using UnityEngine;

/// <summary>
/// An item that can sit on the item panel, with its object and icon there.
/// </summary>
public interface ICanBeAddedToPanel
{
    GameObject Object { get; }
    Sprite IconForPanel { get; }
}
