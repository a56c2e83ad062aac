namespace OfficeToolPlus.Core.Type
{
    /// <summary>
    /// Window background style; Bing, Local and Server take the image from those sources.
    /// </summary>
    public enum BackgroundType
    {
        Off,
        Blur,
        Acrylic,
        Bing,
        Local,
        Server
    }
}
