/// <summary>
/// The alert that thanks the player with an award for helping the developers; an AlertWindow of its
/// own kind so that InterfaceController holds it apart from the other alerts.
/// </summary>
public class HelpDevAlert : AlertWindow
{
}
