namespace LabelEngineCommon
{
    /// <summary>
    /// Which program drives the engine: the label designer, or a print outside it.
    /// </summary>
    public enum LabelEngineMode
    {
        LabelerMain,
        Full,
        CommandPrint,
        CommandExport
    }

    /// <summary>
    /// Page moves in the preview.
    /// </summary>
    public enum PrintNavigte
    {
        First,
        Previous,
        Next,
        Last
    }

    public enum PrintMode
    {
        Preview
    }
}
