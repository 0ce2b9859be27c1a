/*
 * Parses plist XML text into a flat dictionary of strings, taken from the first child of the plist
 * element. XmlResolver is set to null so that no external resources are resolved while loading.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class PlistSimpleReader
{

    public static Dictionary<string, string> LoadPlist(string plistText)
    {
        Debug.Log("PlistSimpleReader : LoadPlist");
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(plistText);

        Dictionary<string, string> returnDict = null;

        // Document-level children can include the XML declaration and DOCTYPE, so each child is
        // matched by name; null is returned when there is no plist element or it is empty.
        for (int i = 0; i != xmlDoc.ChildNodes.Count; i++)
        {
            Debug.Log(xmlDoc.ChildNodes[i].Name);
            if (xmlDoc.ChildNodes[i].Name.Equals("plist"))
            {
                if (xmlDoc.ChildNodes[i].ChildNodes.Count > 0)
                {
                    returnDict = ParsePlist(xmlDoc.ChildNodes[i].FirstChild);
                }
            }
        }
        return returnDict;
    }


    private static Dictionary<string, string> ParsePlist(XmlNode plistNode)
    {
        Dictionary<string, string> returnValue = new Dictionary<string, string>();
        // Children alternate key and value, and the loop stops before a trailing unpaired node: 5
        // children give 2 entries. A repeated key makes Dictionary.Add throw.
        for (int i = 0; i < plistNode.ChildNodes.Count - 1; i += 2)
        {
            returnValue.Add(plistNode.ChildNodes[i].InnerText, GetPlistValue(plistNode.ChildNodes[i + 1]));
        }
        return returnValue;
    }


    private static string GetPlistValue(XmlNode plistValue)
    {
        // Nested dicts and arrays become empty strings, true/false elements become their own
        // names, and any other element gives its inner text.
        if (plistValue.Name.Equals("dict"))
        {
            return string.Empty;
        }
        else if (plistValue.Name.Equals("array"))
        {
            return string.Empty;
        }
        else if (plistValue.Name == "false")
        {
            return "false";
        }
        else if (plistValue.Name == "true")
        {
            return "true";
        }
        return plistValue.InnerText;
    }
}
