namespace RalleRo
{
    /// <summary>
    /// One diagnostic of the diag table.
    /// </summary>
    public class XapDiagVals
    {
        public int Position { get; set; }
        public int NbLines { get; set; }
        public int Line1Mode { get; set; }
        public string Description { get; set; } = "";
        public int Line1Data { get; set; }
        public int Line2Mode { get; set; }
        public string Line2Description { get; set; } = "";
        public int Line2Data { get; set; }
        public int TextColor { get; set; }
        public int BackColorMode { get; set; }
        public int BackColor { get; set; }
        public int BlinkPeriod { get; set; }
        public int Mask { get; set; }
        public int Channel { get; set; }
        public int Priority { get; set; }
    }
}
