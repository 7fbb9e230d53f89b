namespace RalleRo
{
    /// <summary>
    /// The configuration document that the program works on.
    /// </summary>
    public class DocumentLibrary
    {
        public GalvozaConfig Config { get; } = new GalvozaConfig();
    }
}
