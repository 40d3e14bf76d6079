/// <summary>
/// A slot of the dog's skeleton that wear goes on; the code names no slot, the scene sets it.
/// </summary>
public enum WearSlot
{
}
