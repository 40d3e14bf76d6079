/// <summary>
/// The save's controller in the scene; holds the parameter id under which the game version of the
/// save is stored (DBController.SaveCurrentVersion).
/// </summary>
public class SaveController : Singleton<SaveController>
{
    public const int CUR_VERSION = 4800;

    public SaveController()
    {
        Instance = this;
    }
}
