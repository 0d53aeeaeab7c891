namespace Pelmevia.ZenviNix
{
    /// <summary>
    /// The answer given at print time to one prompt: the name it was asked under, and the value.
    /// </summary>
    public class PelmeviaPrompt
    {
        public string ObjectName { get; set; }
        public string ObjectValue { get; set; }
    }
}
