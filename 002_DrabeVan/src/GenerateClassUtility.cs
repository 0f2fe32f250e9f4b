/*
 * Groups two static methods that take an array of strings together with a path, a type name, a
 * namespace name and a dialog flag. As written, both bodies are empty, so a call changes nothing.
 */
namespace DrabeVan
{
    using UnityEngine;

    public class GenerateClassUtility
    {
        public static void GenerateConstValueClass(string[] constValues, string path, string className, string namespaceName, bool isDialogOnDone = false)
        {
        }

        public static void GenerateEnumClass(string[] enumStrings, string path, string enumName, string namespaceName, bool isDialogOnDone = false)
        {
        }
    }
}
