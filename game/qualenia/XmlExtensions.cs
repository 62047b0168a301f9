/*
 * XmlElement helpers for reading attributes and child elements, plus the FromXml mark on ability
 * fields that CardDefs.ParseAbility fills by reflection from attributes of the same name. Getters
 * with a default return it only when the attribute is absent; a present value that fails to parse
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Qualenia.Xml
{
    /// <summary>
    /// Marks a field that is read from the XML attribute of the same name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class FromXml : Attribute
    {
        /// <summary>
        /// When true, a missing attribute makes ParseAbility throw instead of keeping the field's
        /// default.
        /// </summary>
        public bool IsRequired { get; set; }
    }

    public static class XmlElementExtensions
    {
        public static string GetRequiredAttribute(this XmlElement e, string name)
        {
            // A present but empty attribute passes and returns an empty string.
            if (!e.HasAttribute(name))
            {
                throw new Exception("Missing attribute " + name + " on " + e.Name);
            }
            return e.GetAttribute(name);
        }

        public static string GetStringAttribute(this XmlElement e, string name, string def = null)
        {
            return e.HasAttribute(name) ? e.GetAttribute(name) : def;
        }

        public static int GetIntAttribute(this XmlElement e, string name)
        {
            // Throws when the attribute is absent or not an integer.
            return int.Parse(e.GetRequiredAttribute(name));
        }

        public static int GetIntAttribute(this XmlElement e, string name, int def)
        {
            return e.HasAttribute(name) ? int.Parse(e.GetAttribute(name)) : def;
        }

        public static bool GetBoolAttribute(this XmlElement e, string name, bool def = false)
        {
            // bool.Parse takes "true" or "false" in any case; "1" or "yes" throws.
            return e.HasAttribute(name) ? bool.Parse(e.GetAttribute(name)) : def;
        }

        public static XmlElement GetChildElement(this XmlElement e, string name)
        {
            // The first direct child with that name, or null.
            return e.GetElements(name).FirstOrDefault();
        }

        public static IEnumerable<XmlElement> GetElements(this XmlElement e, string name)
        {
            // Direct children only, matched by exact name.
            return e.ChildNodes.OfType<XmlElement>().Where(c => c.Name == name);
        }
    }
}
