/*
 * Converts entities to and from XML by reflection: each public read-write property becomes one
 * child element under a root element the caller names. Writing skips null values, stores entity
 * collections as references, DateTimes in round-trip form and everything else as invariant-culture
 * text. Reading creates the object, then fills each property that has an element through
 * ReadValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using CALVERA.Repo.Domain;

namespace CALVERA.Model.Helpers
{
    /// <summary>
    /// Writes an entity's properties to an XML document and rebuilds the entity from it. An entity
    /// that it refers to is written as its type name and UniqueId only, and found again through the
    /// getEntity delegate (entity type, unique id).
    /// </summary>
    public static class SerializeHelper
    {
        public static XmlDocument CreateXmlDocFromEntity(ISerializableEntity entity, string rootName)
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement(rootName);
            doc.AppendChild(root);
            foreach (PropertyInfo property in StoredProperties(entity.GetType()))
            {
                object value = property.GetValue(entity);
                if (value == null)
                {
                    // A missing element reads back as null.
                    continue;
                }
                XmlElement element = doc.CreateElement(property.Name);
                // Covariance makes List<Bead> match, since Bead is a class implementing
                // ISerializableEntity. A string is IEnumerable<char>, so it goes to the text
                // branch.
                if (value is IEnumerable<ISerializableEntity> references)
                {
                    foreach (ISerializableEntity reference in references)
                    {
                        // Each reference becomes an empty element named after its runtime type,
                        // carrying a UniqueId attribute; for example, a BeadList with two beads
                        // gives two Bead children. The beads' own fields are not written.
                        XmlElement child = doc.CreateElement(reference.GetType().Name);
                        child.SetAttribute("UniqueId", reference.UniqueId);
                        element.AppendChild(child);
                    }
                }
                else if (value is DateTime date)
                {
                    // RoundtripKind keeps the DateTimeKind, so a UTC time reads back as UTC.
                    element.InnerText = XmlConvert.ToString(date, XmlDateTimeSerializationMode.RoundtripKind);
                }
                else
                {
                    element.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                root.AppendChild(element);
            }
            return doc;
        }

        /// <summary>
        /// Refuses a document whose root is not rootName.
        /// </summary>
        public static T CreateEntityFromXmlDoc<T>(XmlDocument doc, string rootName, Func<string, string, ISerializableEntity> getEntity)
        {
            XmlElement root = doc.DocumentElement;
            if (root == null || root.Name != rootName)
            {
                throw new XmlException(string.Format("The document's root element is not {0}.", rootName));
            }
            // nonPublic true also accepts a private parameterless constructor. A type with no
            // parameterless constructor makes this throw MissingMethodException. Initializers run
            // here, so defaults such as a new UniqueId remain until an element overwrites them.
            var entity = (T)Activator.CreateInstance(typeof(T), true);
            foreach (PropertyInfo property in StoredProperties(typeof(T)))
            {
                // Takes the first child element with this name, so element order doesn't matter. A
                // property with no element keeps its initializer value; for example, a BeadList
                // stays empty.
                XmlElement element = root[property.Name];
                if (element != null)
                {
                    property.SetValue(entity, ReadValue(property.PropertyType, element, getEntity));
                }
            }
            return entity;
        }

        private static IEnumerable<PropertyInfo> StoredProperties(Type type)
        {
            // Get-only properties such as Project.OwnerList are neither written nor read.
            return type.GetProperties().Where(p => p.CanRead && p.CanWrite);
        }

        private static object ReadValue(Type type, XmlElement element, Func<string, string, ISerializableEntity> getEntity)
        {
            if (typeof(IEnumerable<ISerializableEntity>).IsAssignableFrom(type))
            {
                // Creates the property's declared type, so that type must be a concrete list class
                // such as List<Bead>; an interface type like IList<Bead> can't be instantiated.
                var references = (IList)Activator.CreateInstance(type);
                foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
                {
                    references.Add(getEntity(child.Name, child.GetAttribute("UniqueId")));
                }
                return references;
            }
            Type valueType = Nullable.GetUnderlyingType(type) ?? type;
            if (valueType.IsEnum)
            {
                return Enum.Parse(valueType, element.InnerText);
            }
            if (valueType == typeof(DateTime))
            {
                return XmlConvert.ToDateTime(element.InnerText, XmlDateTimeSerializationMode.RoundtripKind);
            }
            // Handles strings and primitives: "12" becomes 12 for an int and "True" becomes true
            // for a bool. An empty element yields an empty string, not null.
            return Convert.ChangeType(element.InnerText, valueType, CultureInfo.InvariantCulture);
        }
    }
}
