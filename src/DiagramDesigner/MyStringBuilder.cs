namespace DiagramDesigner
{
    /// <summary>
    /// One piece of a concatenation: where its value comes from, the model for that source, and
    /// what is added around it.
    /// </summary>
    public class MyStringBuilder
    {
        public SubStringType SubStringType { get; set; }

        /// <summary>
        /// Names the piece within its concatenation.
        /// </summary>
        public string SubStringName { get; set; }

        /// <summary>
        /// The kind of item the concatenation belongs to.
        /// </summary>
        public ElementType ElementType { get; set; }

        /// <summary>
        /// AddBeforeChar and AddAfterChar hold a character code as decimal text.
        /// </summary>
        public bool AddBefore { get; set; }
        public string AddBeforeChar { get; set; }
        public bool AddAfter { get; set; }
        public string AddAfterChar { get; set; }

        /// <summary>
        /// Leaves the piece out when the piece before it is empty.
        /// </summary>
        public bool IgnoreIfPrevBlank { get; set; }

        /// <summary>
        /// In a barcode, the piece goes to the encoded value, the caption, both or neither.
        /// </summary>
        public bool UseInBarcodeValue { get; set; }
        public bool UseInBarcodeCaption { get; set; }

        public DataFormattingModel DataFormattingM { get; set; }
        public DynamicBindToObjectModel DynamicBindToObjectM { get; set; }
        public DynamicSerialNumberModel DynamicSerialNumberM { get; set; }
        public DynamicSerialAlphaModel DynamicSerialAlphaM { get; set; }
        public DynamicDatabaseColumnModel DynamicDatabaseColumnM { get; set; }
        public DynamicStaticStringModel DynamicStaticStringM { get; set; }
        public DynamicUserDefinedListModel DynamicUserDefinedListM { get; set; }
        public DynamicDateTimeModel DynamicDateTimeM { get; set; }
        public PromptAtPrintModel DynamicPromptAtPrintM { get; set; }
    }
}
