using System.Xml.Serialization;

namespace DiagramDesigner
{
    /// <summary>
    /// Generates the value of a dynamic item for one label. As it stands, it gives what a
    /// Sequential item shows; the other kinds of item have models that derive from it.
    /// </summary>
    [XmlInclude(typeof(DynamicSerialNumberModel))]
    [XmlInclude(typeof(DynamicSerialAlphaModel))]
    [XmlInclude(typeof(DynamicUserDefinedListModel))]
    [XmlInclude(typeof(DynamicBindToObjectModel))]
    [XmlInclude(typeof(DynamicStringBuilderModel))]
    [XmlInclude(typeof(DynamicDateTimeModel))]
    public class DynamicContentGeneratorModel
    {
        /// <summary>
        /// The label's place in its set, counted from 1: index 0 gives "1".
        /// </summary>
        public virtual string GetContentGenerated(int index)
        {
            return (index + 1).ToString();
        }
    }
}
