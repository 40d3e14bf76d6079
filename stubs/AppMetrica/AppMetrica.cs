// Stand-in for the AppMetrica analytics plugin (the service is not here): reported events go nowhere.
using System.Collections;

public class AppMetrica
{
    public static readonly AppMetrica Instance = new AppMetrica();

    public void ReportEvent(string message)
    {
    }

    public void ReportEvent(string message, Hashtable parameters)
    {
    }
}
