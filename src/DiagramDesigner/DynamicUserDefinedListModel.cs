using System.Collections.Generic;
using System.IO;

namespace DiagramDesigner
{
    /// <summary>
    /// Values that the user lists in a text file, one a line, one a label.
    /// </summary>
    public class DynamicUserDefinedListModel : DynamicContentGeneratorModel
    {
        private List<string> m_listValues = new List<string>();

        public string ListFileName { get; set; }

        /// <summary>
        /// Reads the list from the file, in place of any list read before.
        /// </summary>
        public void LoadList(string fileName)
        {
            m_listValues = new List<string>(File.ReadAllLines(fileName));
        }

        /// <summary>
        /// The value on that line of the list, counted from 0; an empty string past its end.
        /// </summary>
        public override string GetContentGenerated(int index)
        {
            if (index < 0 || index >= m_listValues.Count)
            {
                return string.Empty;
            }
            return m_listValues[index];
        }
    }
}
