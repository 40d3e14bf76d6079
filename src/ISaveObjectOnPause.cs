/// <summary>
/// A controller that writes its state when the game saves.
/// </summary>
public interface ISaveObjectOnPause
{
}
