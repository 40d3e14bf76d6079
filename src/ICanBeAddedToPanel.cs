/// <summary>
/// An item that can sit on the item panel.
/// </summary>
public interface ICanBeAddedToPanel
{
}
