namespace RalleRo
{
    /// <summary>
    /// One enumeration: ten value and text pairs.
    /// </summary>
    public class XapEnumerationVals
    {
        public int Value1 { get; set; }
        public string Text1 { get; set; } = "";
        public int Value2 { get; set; }
        public string Text2 { get; set; } = "";
        public int Value3 { get; set; }
        public string Text3 { get; set; } = "";
        public int Value4 { get; set; }
        public string Text4 { get; set; } = "";
        public int Value5 { get; set; }
        public string Text5 { get; set; } = "";
        public int Value6 { get; set; }
        public string Text6 { get; set; } = "";
        public int Value7 { get; set; }
        public string Text7 { get; set; } = "";
        public int Value8 { get; set; }
        public string Text8 { get; set; } = "";
        public int Value9 { get; set; }
        public string Text9 { get; set; } = "";
        public int Value10 { get; set; }
        public string Text10 { get; set; } = "";
    }
}
