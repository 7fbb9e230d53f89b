namespace RalleRo
{
    /// <summary>
    /// One circuit of the GPS lap configuration: its start line, four intermediate lines and the
    /// lap time limits.
    /// </summary>
    public class XapCircuit
    {
        public string Name { get; set; } = "";
        public XapCircuitLine StartLine { get; set; } = new XapCircuitLine();
        public XapCircuitLine Inter1 { get; set; } = new XapCircuitLine();
        public XapCircuitLine Inter2 { get; set; } = new XapCircuitLine();
        public XapCircuitLine Inter3 { get; set; } = new XapCircuitLine();
        public XapCircuitLine Inter4 { get; set; } = new XapCircuitLine();
        public int LapTimeMinMn { get; set; }
        public int LapTimeMinSec { get; set; }
        public int LapTimeMaxMn { get; set; }
        public int LapTimeMaxSec { get; set; }
        public int GPSLapDelimiter { get; set; }
    }

    /// <summary>
    /// A line across the track, from its start point to its head point.
    /// </summary>
    public class XapCircuitLine
    {
        public bool IsValid { get; set; }
        public double startPointLat { get; set; }
        public double startPointLong { get; set; }
        public double headPointLat { get; set; }
        public double headPointLong { get; set; }
    }
}
