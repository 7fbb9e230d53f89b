namespace RTCM_Conf
{
    /// <summary>
    /// A CAN frame that the module reads, known by its id.
    /// </summary>
    public class TrameCAN
    {
        public int id { get; set; }

        /// <summary>
        /// The id as hex text, by which the RPM frame is chosen.
        /// </summary>
        public string s_id { get { return id.ToString("X"); } }

        public TrameCAN(int id)
        {
            this.id = id;
        }
    }
}
