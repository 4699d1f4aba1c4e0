// Stand-in for the xSA framework's name strings (parameter names, SCPI header names): plain distinct values,
// not the instrument maker's.

namespace Keysight.SA.Data
{
    public static class NameStringMeas
    {
        public const string
            AllocationBreakPoint = "Allocation Break Point", CenFreqOffset = "Cen Freq Offset", CenterFrequency = "Center Frequency",
            CenterFrequencyStep = "Center Frequency Step", ExternalTriggerZeroSpanDelayComp = "External Trigger Zero Span Delay Comp",
            MirrorSpectrum = "Mirror Spectrum", PeriodicTimerFrameTriggerBandwidth = "Periodic Timer Frame Trigger Bandwidth",
            PeriodicTimerFrameTriggerBandwidthAuto = "Periodic Timer Frame Trigger Bandwidth Auto",
            ProtocolChanDetectionEventDelay = "Protocol Chan Detection Event Delay",
            ProtocolChanDetectionEventDelayState = "Protocol Chan Detection Event Delay State", ProtocolEventDelay = "Protocol Event Delay",
            ProtocolEventDelayState = "Protocol Event Delay State", ProtocolFrameAlignedEventDelay = "Protocol Frame Aligned Event Delay",
            ProtocolFrameAlignedEventDelayState = "Protocol Frame Aligned Event Delay State",
            RFBurstTriggerZeroSpanDelayComp = "RFBurst Trigger Zero Span Delay Comp", TriggerHoldoff = "Trigger Holdoff",
            TriggerHoldoffState = "Trigger Holdoff State", TriggerHoldoffType = "Trigger Holdoff Type";
    }

    public static class NameStringRfBurstTrigger
    {
        public const string
            Bandwidth = "RF Burst Bandwidth", BandwidthAuto = "RF Burst Bandwidth Auto", Delay = "RF Burst Delay", DelayState = "RF Burst Delay State",
            ExtDelay = "RF Burst Ext Delay", ExtDelayState = "RF Burst Ext Delay State", ExtLevel = "RF Burst Ext Level",
            ExtSlope = "RF Burst Ext Slope", FrequencySelectivity = "RF Burst Frequency Selectivity", IFPowerDelay = "RF Burst IFPower Delay",
            IFPowerDelayState = "RF Burst IFPower Delay State", IFPowerLevel = "RF Burst IFPower Level", IFPowerSlope = "RF Burst IFPower Slope",
            Level = "RF Burst Level", LevelHw = "RF Burst Level Hw", LevelRel = "RF Burst Level Rel", LevelType = "RF Burst Level Type",
            LineDelay = "RF Burst Line Delay", LineDelayState = "RF Burst Line Delay State", LineSlope = "RF Burst Line Slope", Slope = "RF Burst Slope";
    }

    public static class NameStringPeriodicTimer
    {
        public const string
            OffsetMui = "Periodic Timer Offset Mui", OffsetRui = "Periodic Timer Offset Rui", Period = "Periodic Timer Period",
            PeriodicTimerTriggerDelay = "Periodic Timer Periodic Timer Trigger Delay",
            PeriodicTimerTriggerDelayState = "Periodic Timer Periodic Timer Trigger Delay State",
            PeriodicTimerTriggerSyncSource = "Periodic Timer Periodic Timer Trigger Sync Source",
            ResetOffsetDisplay = "Periodic Timer Reset Offset Display", gateFrameSyncHoldoff = "Periodic Timer gate Frame Sync Holdoff",
            gateFrameSyncHoldoffState = "Periodic Timer gate Frame Sync Holdoff State";
    }

    public static class NameStringAutomaticTrigger
    {
        public const string
            TimeState = "Auto Trigger Time State", Trigger = "Auto Trigger Trigger";
    }

    public static class NameStringScpiCommands
    {
        public const string
            RangeInDbm = "Range In Dbm";
    }

    public static class NameStringProtocolDecoder
    {
        public const string
            CevmModeBwDepInfo = "Cevm Mode Bw Dep Info";
    }

    public static class ScpiStrings
    {
        public const string
            SensFreqCent = "SensFreqCent", SensFreqCentStep = "SensFreqCentStep", SensFreqCentStepAuto = "SensFreqCentStepAuto",
            SensPowRfAtt = "SensPowRfAtt", SensPowRfAttAuto = "SensPowRfAttAuto", SensPowRfAttStep = "SensPowRfAttStep", SensPowRfEatt = "SensPowRfEatt",
            SensPowRfEattStat = "SensPowRfEattStat", SensPowRfGainBand = "SensPowRfGainBand", SensPowRfGainStat = "SensPowRfGainStat",
            SensPowRfMixRangUpp = "SensPowRfMixRangUpp", SensPowRfPadj = "SensPowRfPadj", SensPowRfRangAuto = "SensPowRfRangAuto",
            SensPowRfRangOptAtt = "SensPowRfRangOptAtt", SensPowRfRange = "SensPowRfRange", SensPowRfRangeMixOffset = "SensPowRfRangeMixOffset",
            SensVoltIqIRangLev = "SensVoltIqIRangLev", SensVoltIqMirr = "SensVoltIqMirr", SensVoltIqQRangLev = "SensVoltIqQRangLev",
            SensVoltIqRangAuto = "SensVoltIqRangAuto", ServPowFeGain = "ServPowFeGain", ServPowFeGainMode = "ServPowFeGainMode",
            TrigSeqAiqmBand = "TrigSeqAiqmBand", TrigSeqAiqmCent = "TrigSeqAiqmCent", TrigSeqAiqmDel = "TrigSeqAiqmDel",
            TrigSeqAiqmDelStat = "TrigSeqAiqmDelStat", TrigSeqAiqmLev = "TrigSeqAiqmLev", TrigSeqAiqmSlop = "TrigSeqAiqmSlop",
            TrigSeqAtrStat = "TrigSeqAtrStat", TrigSeqAtrTime = "TrigSeqAtrTime", TrigSeqExtDel = "TrigSeqExtDel",
            TrigSeqExtDelComp = "TrigSeqExtDelComp", TrigSeqExtDelStat = "TrigSeqExtDelStat", TrigSeqExtLev = "TrigSeqExtLev",
            TrigSeqExtSlop = "TrigSeqExtSlop", TrigSeqFramAdj = "TrigSeqFramAdj", TrigSeqFramDel = "TrigSeqFramDel",
            TrigSeqFramDelStat = "TrigSeqFramDelStat", TrigSeqFramOffs = "TrigSeqFramOffs", TrigSeqFramOffsDispRes = "TrigSeqFramOffsDispRes",
            TrigSeqFramPath = "TrigSeqFramPath", TrigSeqFramPathAuto = "TrigSeqFramPathAuto", TrigSeqFramPer = "TrigSeqFramPer",
            TrigSeqFramSync = "TrigSeqFramSync", TrigSeqFramSyncHold = "TrigSeqFramSyncHold", TrigSeqFramSyncHoldStat = "TrigSeqFramSyncHoldStat",
            TrigSeqHold = "TrigSeqHold", TrigSeqHoldStat = "TrigSeqHoldStat", TrigSeqHoldType = "TrigSeqHoldType", TrigSeqIdemDel = "TrigSeqIdemDel",
            TrigSeqIdemDelStat = "TrigSeqIdemDelStat", TrigSeqIdemLev = "TrigSeqIdemLev", TrigSeqIdemSlop = "TrigSeqIdemSlop",
            TrigSeqIinpDel = "TrigSeqIinpDel", TrigSeqIinpDelStat = "TrigSeqIinpDelStat", TrigSeqIinpLev = "TrigSeqIinpLev",
            TrigSeqIinpSlop = "TrigSeqIinpSlop", TrigSeqIqmDel = "TrigSeqIqmDel", TrigSeqIqmDelStat = "TrigSeqIqmDelStat",
            TrigSeqIqmLev = "TrigSeqIqmLev", TrigSeqIqmSlop = "TrigSeqIqmSlop", TrigSeqLineDel = "TrigSeqLineDel",
            TrigSeqLineDelStat = "TrigSeqLineDelStat", TrigSeqLineSlop = "TrigSeqLineSlop", TrigSeqProtChDetDel = "TrigSeqProtChDetDel",
            TrigSeqProtChDetDelStat = "TrigSeqProtChDetDelStat", TrigSeqProtEvtDel = "TrigSeqProtEvtDel",
            TrigSeqProtEvtDelStat = "TrigSeqProtEvtDelStat", TrigSeqProtFrameDel = "TrigSeqProtFrameDel",
            TrigSeqProtFrameDelStat = "TrigSeqProtFrameDelStat", TrigSeqQdemDel = "TrigSeqQdemDel", TrigSeqQdemDelStat = "TrigSeqQdemDelStat",
            TrigSeqQdemLev = "TrigSeqQdemLev", TrigSeqQdemSlop = "TrigSeqQdemSlop", TrigSeqQinpDel = "TrigSeqQinpDel",
            TrigSeqQinpDelStat = "TrigSeqQinpDelStat", TrigSeqQinpLev = "TrigSeqQinpLev", TrigSeqQinpSlop = "TrigSeqQinpSlop",
            TrigSeqRfbDel = "TrigSeqRfbDel", TrigSeqRfbDelComp = "TrigSeqRfbDelComp", TrigSeqRfbDelStat = "TrigSeqRfbDelStat",
            TrigSeqRfbFselStat = "TrigSeqRfbFselStat", TrigSeqRfbLevAbs = "TrigSeqRfbLevAbs", TrigSeqRfbLevRel = "TrigSeqRfbLevRel",
            TrigSeqRfbLevType = "TrigSeqRfbLevType", TrigSeqRfbPath = "TrigSeqRfbPath", TrigSeqRfbPathAuto = "TrigSeqRfbPathAuto",
            TrigSeqRfbSlop = "TrigSeqRfbSlop", TrigSeqVidDel = "TrigSeqVidDel", TrigSeqVidDelStat = "TrigSeqVidDelStat", TrigSeqVidLev = "TrigSeqVidLev",
            TrigSeqVidSlop = "TrigSeqVidSlop";
    }

    public static class SAMParameterNameString
    {
        public const string
            SelectedRowNum = "Selected Row Num";
    }
}

namespace Keysight.SA.InstConfInterfaces
{
    public static class NameStringPowerRf
    {
        public const string
            AtteunationEle = "Atteunation Ele", AtteunationEleState = "Atteunation Ele State", AtteunationMech = "Atteunation Mech",
            AtteunationMechAuto = "Atteunation Mech Auto", AtteunationMechStepSize = "Atteunation Mech Step Size", ExtGainBtsDb = "Ext Gain Bts Db",
            ExtGainBtsLossDb = "Ext Gain Bts Loss Db", ExtGainMsDb = "Ext Gain Ms Db", ExtGainMsLossDb = "Ext Gain Ms Loss Db",
            ExtGainPreampDb = "Ext Gain Preamp Db", InternalPreampBand = "Internal Preamp Band", InternalPreampOnOff = "Internal Preamp On Off",
            MaxMixerLevel = "Max Mixer Level", MixerLevelOffset = "Mixer Level Offset", OptAtten = "Opt Atten",
            PreSelectorAdjust = "Pre Selector Adjust", RfInputRangingAuto = "Rf Input Ranging Auto", SignalFrontEndGain = "Signal Front End Gain",
            SignalFrontEndGainMode = "Signal Front End Gain Mode";
    }

    public static class NameStringMS26806Mmw
    {
        public const string
            MmwPathControl = "Mmw Mmw Path Control", MmwPreselectorBypass = "Mmw Mmw Preselector Bypass";
    }

    public static class NameStringBBIQSignalInput
    {
        public const string
            AuxIQMagTriggerBW = "BBIQ Aux IQMag Trigger BW", AuxIQMagTriggerCF = "BBIQ Aux IQMag Trigger CF",
            AuxIQMagTriggerDelay = "BBIQ Aux IQMag Trigger Delay", AuxIQMagTriggerDelayState = "BBIQ Aux IQMag Trigger Delay State",
            AuxIQMagTriggerLevel = "BBIQ Aux IQMag Trigger Level", AuxIQMagTriggerSlope = "BBIQ Aux IQMag Trigger Slope",
            IInputTriggerDelay = "BBIQ IInput Trigger Delay", IInputTriggerDelayState = "BBIQ IInput Trigger Delay State",
            IInputTriggerLevel = "BBIQ IInput Trigger Level", IInputTriggerSlope = "BBIQ IInput Trigger Slope",
            IQMagTriggerDelay = "BBIQ IQMag Trigger Delay", IQMagTriggerDelayState = "BBIQ IQMag Trigger Delay State",
            IQMagTriggerLevel = "BBIQ IQMag Trigger Level", IQMagTriggerSlope = "BBIQ IQMag Trigger Slope", IRange = "BBIQ IRange",
            ITriggerDelay = "BBIQ ITrigger Delay", ITriggerDelayState = "BBIQ ITrigger Delay State", ITriggerLevel = "BBIQ ITrigger Level",
            ITriggerSlope = "BBIQ ITrigger Slope", Mirror = "BBIQ Mirror", QInputTriggerDelay = "BBIQ QInput Trigger Delay",
            QInputTriggerDelayState = "BBIQ QInput Trigger Delay State", QInputTriggerLevel = "BBIQ QInput Trigger Level",
            QInputTriggerSlope = "BBIQ QInput Trigger Slope", QRange = "BBIQ QRange", QTriggerDelay = "BBIQ QTrigger Delay",
            QTriggerDelayState = "BBIQ QTrigger Delay State", QTriggerLevel = "BBIQ QTrigger Level", QTriggerSlope = "BBIQ QTrigger Slope",
            RangeAuto = "BBIQ Range Auto";
    }
}

namespace Agilent.SA.Presentation
{
    public static class NameStringMarker
    {
        public const string
            NumMarkers = "Num Markers";
    }

    public static class NameStringTrace
    {
        public const string
            NumTraces = "Num Traces";
    }
}

namespace Agilent.SA.Measurements.VSA
{
    public static class NameStringVsaMeasOther
    {
        public const string
            AmpcorTableEditorState = "Ampcor Table Editor State", MPAdapterAmpcorTableEditorState = "MPAdapter Ampcor Table Editor State";
    }
}

namespace Agilent.SA.Measurements.Interfaces.MultiCarrier
{
    public static class NameStringMultiCarrier
    {
        public const string
            NumComponentCarriers = "Num Component Carriers";
    }
}

namespace Agilent.SA.Application
{
    public static class NameStringApp
    {
        public const string
            CalcClimitsFail = "Calc Climits Fail", CarrierAllocation = "Carrier Allocation", CarrierRefFrequency = "Carrier Ref Frequency",
            Cevm = "CEVM", CevmUlCodedBerEnable = "Cevm Ul Coded Ber Enable", CevmUlUncodedBerEnable = "Cevm Ul Uncoded Ber Enable",
            LteAdvRFBWCenterFrequency = "Lte Adv RFBWCenter Frequency", ModulationAnalysis = "Modulation Analysis",
            NumDataRegisters = "Num Data Registers", PlatformDatabase = "Platform Database", PreAdjustAtten = "Pre Adjust Atten",
            StepDataRegisters = "Step Data Registers", SubBlockBandWidthArray = "Sub Block Band Width Array",
            SubBlockCenterFreqArray = "Sub Block Center Freq Array", SubBlockGap = "Sub Block Gap";
    }
}
