using System.Collections.Generic;

namespace DiagramDesigner
{
    /// <summary>
    /// A value joined from pieces, in order.
    /// </summary>
    public class DynamicStringBuilderModel : DynamicContentGeneratorModel
    {
        public DynamicStringBuilderModel()
        {
            MyStringBuilderItems = new List<MyStringBuilder>();
        }

        public List<MyStringBuilder> MyStringBuilderItems { get; set; }
    }

    /// <summary>
    /// Takes the value of another item on the same label, by its name.
    /// </summary>
    public class DynamicBindToObjectModel : DynamicContentGeneratorModel
    {
        public string ObjectNameToBindTo { get; set; }
    }

    /// <summary>
    /// A fixed piece of text.
    /// </summary>
    public class DynamicStaticStringModel
    {
        public string DisplayValue { get; set; }
    }

    /// <summary>
    /// A column of the data source, by name.
    /// </summary>
    public class DynamicDatabaseColumnModel
    {
        public string ColumnName { get; set; }
    }

    /// <summary>
    /// A value asked of the user at print time, by the prompt's name.
    /// </summary>
    public class PromptAtPrintModel
    {
        public string ObjectName { get; set; }
    }
}
