namespace Pelmevia.ZenviNix
{
    public class IxviRio
    {
        public string ObjectName { get; set; }
        public string ObjectValue { get; set; }
    }
}
