/// <summary>
/// Told by a TriggerBehaviour, by that trigger's name, when the player enters or leaves it.
/// </summary>
public interface ITriggerListener
{
    void Triggered(string name);
    void Detriggered(string name);
}
