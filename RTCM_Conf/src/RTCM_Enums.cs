namespace RTCM_Conf
{
    // These values are cast to and from bytes of the configuration image and of the HID reports.

    /// <summary>
    /// Command bytes that RTCM_HID sends to the module.
    /// </summary>
    public enum CommandesHID
    {
        CMD_EEPROM_WRITE = 1,
        CMD_EEPROM_WRITE_PAGE = 2,
        CMD_EEPROM_READ_PAGE = 4,
        CMD_CONNECT = 6,
        CMD_STATUS = 7,
        CMD_STATUS_CURRENTS = 8,
        CMD_RESET_MICRO = 9,
        CMD_FORCE_OUTPUT = 10
    }

    public enum FORCED_STATE
    {
        FORCED_RST,
        FORCED_ON,
        FORCED_OFF
    }

    /// <summary>
    /// In the order in which the start box cycles.
    /// </summary>
    public enum START_CONDITION
    {
        SC_AUTO,
        SC_CMD,
        SC_INACTIVE
    }

    /// <summary>
    /// Byte 0 (start) and byte 4 (stop) of an output block.
    /// </summary>
    public enum START_CONFIG
    {
        SCFG_INACTIVE = 0,
        SCFG_AUTO = 1,
        SCFG_PHYS,
        SCFG_MULTI,
        SCFG_CAN
    }

    public enum TYPE_CMD
    {
        TC_PHYS,
        TC_PHYSCUSTOM,
        TC_MULTI,
        TC_CAN,
        TC_ANALOG,
        TC_CAN_ANALOG,
        TC_ANALOGCUSTOM
    }

    /// <summary>
    /// A button's command, byte 0 of its block, with the values of RTCM_Config's button states.
    /// </summary>
    public enum TYPE_BOUTON
    {
        BNU,
        BT,
        BP
    }

    /// <summary>
    /// Current limit of an MP output.
    /// </summary>
    public enum SeuilCourantBasM
    {
        A_5,
        A_10,
        A_15,
        A_20
    }

    /// <summary>
    /// Current limit of an HP output.
    /// </summary>
    public enum SeuilCourantBasH
    {
        A_10,
        A_20,
        A_30,
        A_40
    }

    /// <summary>
    /// Over-current detection latency.
    /// </summary>
    public enum LatencyTime
    {
        MS_10,
        MS_50,
        MS_100,
        MS_500
    }

    /// <summary>
    /// What an output does when CAN is lost.
    /// </summary>
    public enum ACTION
    {
        KEEP,
        OFF,
        ON
    }

    /// <summary>
    /// What an output does on a fault.
    /// </summary>
    public enum FAIL_ACTION
    {
        OFF,
        ON
    }
}
