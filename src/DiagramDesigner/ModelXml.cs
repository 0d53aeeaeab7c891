using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace DiagramDesigner
{
    /// <summary>
    /// Carries a designer item's models as XML: CanvasBL.SerializeDesignerItems writes each one
    /// into an element named for the property, and FromXml reads it back as a new model.
    /// </summary>
    internal static class ModelXml
    {
        /// <summary>
        /// An element with that name, holding the model; empty when the model is null.
        /// </summary>
        public static XElement Write<T>(string name, T model) where T : class
        {
            XElement element = new XElement(name);
            if (model != null)
            {
                XDocument document = new XDocument();
                using (System.Xml.XmlWriter writer = document.CreateWriter())
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, model);
                }
                element.Add(document.Root);
            }
            return element;
        }

        /// <summary>
        /// The model held in the child of parent with that name, or null when there is none.
        /// </summary>
        public static T Read<T>(XElement parent, string name) where T : class
        {
            XElement holder = parent.Element(name);
            XElement model = holder == null ? null : holder.Elements().FirstOrDefault();
            if (model == null)
            {
                return null;
            }
            using (System.Xml.XmlReader reader = model.CreateReader())
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
