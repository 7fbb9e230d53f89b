namespace RalleRo
{
    /// <summary>
    /// Folders of the configurations, set by GalvozaConfig, and the export origin written into
    /// every binary export.
    /// </summary>
    public static class XapPath
    {
        /// <summary>
        /// Written into the fixed 16-byte origin field of the exports, so it stays within 16 UTF-8
        /// bytes.
        /// </summary>
        public const string XAP_EXPORT = "RTCM_Conf";

        public static string ROOT_PATH;
        public static string PATH_DATA;
        public static string PATH_MASKS;
        public static string PATH_LOGOS;
        public static string PATH_CONFIGS;
        public static string PATH_BACKGROUNDS;
        public static string PATH_LEDS;
        public static string PATH_DIAGS;
        public static string PATH_FONTS;
        public static string PATH_THEMES;
        public static string PATH_MCU;
        public static string PATH_SITUATION;
        public static string PATH_GRAPHICS;
        public static string PATH_CONFIGS_DATA;
        public static string PATH_CONFIGS_DIAGS;
        public static string PATH_CONFIGS_LEDS;
        public static string PATH_CONFIGS_ALERTMSG;
        public static string PATH_CONFIGS_ENUMERATIONS;
        public static string PATH_CONFIGS_HARDWARECONFIG;
    }
}
