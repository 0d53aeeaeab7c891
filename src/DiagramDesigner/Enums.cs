namespace DiagramDesigner
{
    /// <summary>
    /// What a designer item shows.
    /// </summary>
    public enum ElementType
    {
        Barcode,
        StaticText,
        Picture
    }

    /// <summary>
    /// Where a designer item takes its value from when labels are printed.
    /// </summary>
    public enum MappedTypeMode
    {
        StaticText,
        Database,
        Sequential,
        SerialNumber,
        SerialAlpha,
        UserDefinedList,
        Prompt,
        TotalLabels,
        BindToObject,
        Concatenate
    }

    /// <summary>
    /// Where one piece of a concatenation takes its value from.
    /// </summary>
    public enum SubStringType
    {
        StaticString,
        Database,
        SerialNumber,
        SerialAlpha,
        UserDefinedList,
        CurrentDate,
        Prompt,
        BindToObject,
        LabelCounter,
        TotalLabels,
        CopyCounter,
        TotalCopies,
        DateBirth
    }

    public enum AutoSizeType
    {
        None,
        YesAllDirection
    }

    /// <summary>
    /// The point of an item that stays put when its size changes.
    /// </summary>
    public enum ItemResizeMode
    {
        TopLeft,
        MiddleLeft,
        BottomMiddle,
        BottomRight,
        MiddleRight,
        TopRight
    }
}
