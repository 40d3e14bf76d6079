/// <summary>
/// Something with health that an explosion or an attack changes; a negative value hurts.
/// </summary>
public interface Healthable
{
    void AddHealth(float value);
}
