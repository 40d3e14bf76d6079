/// <summary>
/// An object that a return button puts back into the bag; the button's trigger tells it when the
/// player is near.
/// </summary>
public interface IReturableToBag
{
    void ReturnToBag();
    void OnTriggerOn();
    void OnTriggerOff();
}
