/*
 * SaveToFile has an empty body, and LoadFromFileIfExists returns null for every filename, whether
 * the file exists or not.
 */
using System.Xml.Linq;

using UnityEngine;


public static class XmlFileHelper
{
    static string TEMP_SUFFIX = "_temp";
    static string OLD_SUFFIX = "_old";

    public static void SaveToFile(string filename, XDocument xdoc)
    {
    }

    public static XDocument LoadFromFileIfExists(string filename)
    {
        return null;
    }
}
