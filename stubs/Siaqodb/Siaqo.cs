// Stand-in for Siaqodb's Siaqo namespace (the licensed library is not here): src/ (DBController,
// DBSaveController) imports it and uses none of it, so this class is here only for the import to resolve.
namespace Siaqo
{
    public static class SiaqoNamespace
    {
    }
}
