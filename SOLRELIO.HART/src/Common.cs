namespace SOLRELIO.HART
{
    using System;

    /// <summary>
    /// An Enum to describe address type of the Hart
    /// </summary>
    public enum HartAddressType:int
    {
        /// <summary>
        /// A short address
        /// </summary>
        Short = 0,

        /// <summary>
        /// The Long address
        /// </summary>
        Long
    }

    /// <summary>
    /// An enum to identify the modulation rate of the hartframe, sync bytes
    /// </summary>
    public enum HartConnectionType : int
    {
        /// <summary>
        /// The transmission is neither RS-485 nor BEL 202
        /// </summary>
        NONE,

        /// <summary>
        /// The transmission is using RS-485(for example Hart IP versions)
        /// </summary>
        RS_485,
        
        /// <summary>
        /// The transmission is BEL 202(depends on a specific version of compliance)
        /// </summary>
        BEL_202,

        /// <summary>
        /// The RS-485 which does not support timeout for sync bytes
        /// </summary>
        RS_485_SIM,

        /// <summary>
        /// The Bel 202 which does not support timeout for sync bytes
        /// </summary>
        BEL_202_SIM
    }

    public enum HartFrameState : int
    {
        None,
        Preample,
        Delimiter,
        Address,
        Command,
        ByteCount,
        Status,
        Data,
        CheckByte,
        Ready
    }

    public enum HartErrorCode:int
    {
        NoError,
        READ_ERROR,
    }

    /// <summary>
    /// Enum to identify the state of the Hart Network(the media) in terms of the packet flow which is followed for network optimization
    /// </summary>
    public enum NetworkUsageStatus : int
    {
        /// <summary>
        /// The network is in None state
        /// </summary>
        None,
        /// <summary>
        /// The network is idle, No data flowing from anywhere
        /// </summary>
        Idle,
        /// <summary>
        /// The Primary master is sending a request to a slave
        /// </summary>
        PrimaryMasterToSlave,
        /// <summary>
        /// The Secondary master is sending a request to a slave
        /// </summary>
        SecondaryMasterToSlave,
        /// <summary>
        /// The slave is sending a response to Primary Master
        /// </summary>
        SlaveToPrimaryMaster,
        /// <summary>
        /// The slave is sending a response to the secondary master
        /// </summary>
        SlaveToSecondaryMaster,
        /// <summary>
        /// The burst slave is sending data to the Primary Master
        /// </summary>
        BurstToPrimaryMaster,
        /// <summary>
        /// The burst slave is sending data to the Secondary Master
        /// </summary>
        BurstToSecondaryMaster
    }
    
    /// <summary>
    /// An Enum to indicate the type of a Hart Master
    /// </summary>
    public enum HartMasterType:int
    {
        /// <summary>
        /// The Primary Master
        /// </summary>
        PrimaryMaster = 1,

        /// <summary>
        /// The Secondary Master
        /// </summary>
        SecondaryMaster = 0
    }
}
