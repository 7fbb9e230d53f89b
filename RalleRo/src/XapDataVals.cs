namespace RalleRo
{
    /// <summary>
    /// One data channel of the data tables. The order and type of the values are those of the
    /// binary exports.
    /// </summary>
    public class XapDataVals
    {
        public string Name { get; set; } = "";
        public float Min { get; set; }
        public float Max { get; set; }
        public float ALVal { get; set; }
        public float WLVal { get; set; }
        public float WHVal { get; set; }
        public float ALHVal { get; set; }
        public eSigned Sign { get; set; }
        public int IntPart { get; set; }
        public int FloatPart { get; set; }
        public int ExtColor { get; set; }
        public int AL { get; set; }
        public int WL { get; set; }
        public int N { get; set; }
        public int WH { get; set; }
        public int AH { get; set; }
        public bool Fault { get; set; }
        public int SrcFault1 { get; set; }
        public float FaultThreshold1 { get; set; }
        public int OpFault1 { get; set; }
        public int SrcFault2 { get; set; }
        public float FaultThreshold2 { get; set; }
        public int OpFault2 { get; set; }
        public int SrcAlert { get; set; }
        public float TrigAlert { get; set; }
        public int OpAlert { get; set; }
        public int SrcAlert2 { get; set; }
        public float TrigAlert2 { get; set; }
        public int OpAlert2 { get; set; }
        public int SrcAlert3 { get; set; }
        public float TrigAlert3 { get; set; }
        public int OpAlert3 { get; set; }
        public int DelayA { get; set; }
        public int TempoA { get; set; }
        public int PriorA { get; set; }
        public int DiagAL { get; set; }
        public int DiagWL { get; set; }
        public int DiagWH { get; set; }
        public int DiagAH { get; set; }
        public int DiagD { get; set; }
        public int DiagN { get; set; }
        public eConvType ConvType { get; set; }
        public float Gain { get; set; }
        public float Offset { get; set; }
        public float TrsholdX1 { get; set; }
        public float TrsholdY1 { get; set; }
        public float TrsholdX2 { get; set; }
        public float TrsholdY2 { get; set; }
        public float TrsholdX3 { get; set; }
        public float TrsholdY3 { get; set; }
        public float TrsholdX4 { get; set; }
        public float TrsholdY4 { get; set; }
        public float TrsholdX5 { get; set; }
        public float TrsholdY5 { get; set; }
        public float TrsholdX6 { get; set; }
        public float TrsholdY6 { get; set; }
        public int OpenCanTrame { get; set; }
        public int OpenCanSize { get; set; }
        public eSigned OpenCanSigned { get; set; }
        public eOrder OpenCanOrder { get; set; }
        public int OpenCanMask { get; set; }
        public int OpenCanOffset { get; set; }
        public int PosMode { get; set; }
        public int OpenCanPos { get; set; }
        public int FreqAcq { get; set; }
        public int Arrondi { get; set; }
        public float FiltreFC { get; set; }
        public int DataSource { get; set; }
        public int Mx0 { get; set; }
        public int Mx1 { get; set; }
        public int Mx2 { get; set; }
        public int Mx3 { get; set; }
        public int Mx4 { get; set; }
        public int Mx5 { get; set; }
        public int Mx6 { get; set; }
        public int Mx7 { get; set; }
        public int EnumSrc { get; set; }
        public int AOC { get; set; }
    }
}
