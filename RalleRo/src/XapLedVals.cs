namespace RalleRo
{
    /// <summary>
    /// One LED or button of the LED tables.
    /// </summary>
    public class XapLedVals
    {
        public int Type { get; set; }
        public int BindingData { get; set; }
        public int BindingDiag { get; set; }
        public int BindingMsg { get; set; }
        public float Trigger1 { get; set; }
        public float Trigger2 { get; set; }
        public int ColorT0 { get; set; }
        public int ColorT1 { get; set; }
        public int ColorT2 { get; set; }
        public int BlinkPeriod { get; set; }
        public float BlinkTreshold { get; set; }
        public int Priority { get; set; }
        public int ActParam { get; set; }
    }

    /// <summary>
    /// One LED activation row, one value per LED.
    /// </summary>
    public class XapLedActivationParam
    {
        public int Led1 { get; set; }
        public int Led2 { get; set; }
        public int Led3 { get; set; }
        public int Led4 { get; set; }
        public int Led5 { get; set; }
        public int Led6 { get; set; }
        public int Led7 { get; set; }
        public int Led8 { get; set; }
        public int Led9 { get; set; }
        public int Led10 { get; set; }
        public int Led11 { get; set; }
        public int Led12 { get; set; }
        public int Led13 { get; set; }
        public int Led14 { get; set; }
        public int Led15 { get; set; }
        public int Led16 { get; set; }
    }
}
