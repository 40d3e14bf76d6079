/// <summary>
/// An object that is known by its GUID.
/// </summary>
public interface IGuidObject
{
}
