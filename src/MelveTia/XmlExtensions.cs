/*
 * Looks up attributes and child nodes of an XmlNode by exact, case-sensitive name, using linear
 * scans. The single-result lookups return the first match, or false or null when nothing matches.
 * GetChildsWithName collects every matching direct child in document order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

namespace MelveTia
{
    public static class XmlExtensions
    {
        /// <summary>
        /// Attributes is null for node types that carry no attributes, such as text nodes, and
        /// reading its Count then throws, so call these methods on element nodes.
        /// </summary>
        public static bool HasAttribute(this XmlNode node, string attributeName)
        {
            for (int i = 0; i != node.Attributes.Count; ++i)
            {
                if (node.Attributes[i].Name == attributeName)
                {
                    return true;
                }
            }
            return false;
        }

        public static string GetAttribute(this XmlNode node, string attributeName)
        {
            for (int i = 0; i != node.Attributes.Count; ++i)
            {
                if (node.Attributes[i].Name == attributeName)
                {
                    return node.Attributes[i].Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches only direct children, not deeper descendants.
        /// </summary>
        public static XmlNode GetChild(this XmlNode node, string child)
        {
            for (int i = 0; i != node.ChildNodes.Count; ++i)
            {
                if (node.ChildNodes[i].Name == child)
                {
                    return node.ChildNodes[i];
                }
            }
            return null;
        }

        public static List<XmlNode> GetChildsWithName(this XmlNode node, string child)
        {
            // Returns an empty list, never null, when no child matches.
            List<XmlNode> childList = new List<XmlNode>();
            for (int i = 0; i != node.ChildNodes.Count; ++i)
            {
                if (node.ChildNodes[i].Name == child)
                {
                    childList.Add(node.ChildNodes[i]);
                }
            }
            return childList;
        }
    }
}
