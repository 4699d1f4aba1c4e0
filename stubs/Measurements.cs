// Stand-in for the LTE-Advanced measurement libraries: measurements without instrument, DSP or results, only
// their names, data dictionaries and state; written from the application's call sites, not the maker's code.
using System;
using System.Collections;
using System.IO;
using Agilent.SA.Application;
using Agilent.SA.Data;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Interfaces;
using Agilent.SA.Measurements.LteAdvEvm;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Xsa.Measurement.Core;

namespace Agilent.SA.Measurements
{
    public enum MeasMode { FddLteAdv, Fdd }

    public class MeasConfig
    {
        public bool SupportAmpcor { get; set; }
        public bool SupportBBIQ { get; set; }
        public bool SupportAuxWB { get; set; }
    }

    public class WaveformMeasConfig : MeasConfig { }

    public interface IMeasurement
    {
        string Name { get; }
        IDataDictionary DataDictionary { get; }
        void Pause();
        void Resume();
        void RecallingState(Hashtable state);
        Hashtable SavingState();
    }

    public class MeasurementBase : IMeasurement
    {
        public MeasurementBase(string name, ApplicationBase application, MeasConfig config)
        {
            Name = name;
            DataDictionary = new DataDictionary(name) { Parent = application.DataDictionary };
        }

        public string Name { get; }
        public IDataDictionary DataDictionary { get; }

        public void Pause() => HostLog.Write(Name + " paused");
        public void Resume() => HostLog.Write(Name + " resumed");
        public void RecallingState(Hashtable state) => ((ISaveRecallable)DataDictionary).SetDataCollection(state);
        public Hashtable SavingState() => ((ISaveRecallable)DataDictionary).GetDataCollection();
        public void ConstructRelationWithMac(string macFactoryName) { }
        public void SetupHandler(bool sweepAllowFft, bool useHandler, int index, bool flag, OnOffAuto fftMode) { }

        public static bool IsWpfPresentation() => false;
    }
}

namespace Xsa.Measurement.Core
{
    /// <summary>A measurement that captures IQ data (its data source can be a recording).</summary>
    public interface IIQCaptureMeasurement { }
}

namespace Agilent.SA.Measurements.VSA
{
    public class VsaMeasurementSuper : MeasurementBase
    {
        public const string COMMON_PARAMETERS_ADAPTER_REF = "Common Parameters Adapter";
        public const string NAME_PLATFORM_DATABASE = "Platform Database";
        public const string PDB_CF_DEFAULT = "CF Default";
        public const string PDB_FREQ_MIN = "Freq Min";
        public const string PDB_FREQ_MAX = "Freq Max";
        public const string PDB_SINGLE_ATTENUATOR = "Single Attenuator";
        public const int MAX_NUM_TRACE_COUNT = 6;

        public VsaMeasurementSuper(string name, ApplicationBase application, MeasConfig config) : base(name, application, config) { }
    }

    public enum SpectrumOrderType { Normal, Inverted }
    public interface ICommonParametersAdapter { }
    public class NoiseReducParamEvents { }
    public class PureSuperiorDepInfo : DepInfo { public PureSuperiorDepInfo(IDataDictionary dictionary, string name) { } }
    public class CorrectionStateDepInfo : DepInfo { public CorrectionStateDepInfo(IDataDictionary dictionary) { } }
    public class MPAdapterCorrectionStateDepInfo : DepInfo { public MPAdapterCorrectionStateDepInfo(IDataDictionary dictionary) { } }
}

namespace Agilent.SA.Common.DR
{
    public class PureSuperiorDepInfo : DepInfo { public PureSuperiorDepInfo(IDataDictionary dictionary, string name, bool instigate) { } }
}

namespace Agilent.SA.Measurements.LteAdvEvm
{
    public static class LteAdvEvmCommon
    {
        public enum SpectrumOrderType { Normal, Inverted }
    }

    public static class LteAdvEvmNameStrings
    {
        public static readonly string[] LteAdvParamSet = { "LteAdvParamSet0", "LteAdvParamSet1", "LteAdvParamSet2", "LteAdvParamSet3", "LteAdvParamSet4" };
    }

    /// <summary>Reads the setup files of the demodulation format parameter sets.</summary>
    public class FormatParameterSetSerializer : IDataSerializer
    {
        private readonly IMeasurement _measurement;

        public FormatParameterSetSerializer(IMeasurement measurement) { _measurement = measurement; }

        public void SetConfiguration() { }

        public void RecallComponentCarriersSetupFile(int numOfCompCarriers, int carrier, string fileName, bool isCevm)
        {
            int length = File.ReadAllBytes(fileName).Length;
            HostLog.Write(_measurement.Name + ": setup " + fileName + " (" + length + " bytes) recalled for carrier " + carrier + " of " + numOfCompCarriers);
        }
    }

    /// <summary>The IQ demodulation measurements: one format parameter set per component carrier.</summary>
    public class LteAdvIqMeasurement : VsaMeasurementSuper, IIQCaptureMeasurement
    {
        public LteAdvIqMeasurement(string name, ApplicationBase application, MeasConfig config) : base(name, application, config)
        {
            foreach (string setName in LteAdvEvmNameStrings.LteAdvParamSet)
            {
                var set = new DataDictionary(setName) { Parent = DataDictionary };
                set.Add("Cell ID", new IntParameter("Cell ID", 0, 0, 503));
                DataDictionary.Add(setName, set);
            }
            FormatParameterSetSerializer = new FormatParameterSetSerializer(this);
        }

        public FormatParameterSetSerializer FormatParameterSetSerializer { get; }
    }

    public class LteAdvEvmMeasurement : LteAdvIqMeasurement
    {
        public LteAdvEvmMeasurement(string name, ApplicationBase application, MeasConfig config) : base(name, application, config) { }
    }

    public class LteAdvEvmMeasurementFdd : LteAdvEvmMeasurement
    {
        public LteAdvEvmMeasurementFdd(string name, ApplicationBase application, MeasConfig config) : base(name, application, config) { }
    }
}

namespace Agilent.SA.Measurements.LteAdvCevm
{
    public class LteAdvCevmMeasurement : LteAdvIqMeasurement
    {
        public LteAdvCevmMeasurement(ApplicationBase application, MeasConfig config) : base(NameStringApp.Cevm, application, config) { }
    }

    public class LteAdvCevmMeasurementFdd : LteAdvCevmMeasurement
    {
        public LteAdvCevmMeasurementFdd(ApplicationBase application, MeasConfig config) : base(application, config) { }
    }
}

namespace Agilent.SA.Measurements.ChannelPower
{
    public class LteAdvChp : VsaMeasurementSuper { public LteAdvChp(ApplicationBase a, MeasConfig c, MeasMode m) : base("CHP", a, c) { } }
    public class ChpIntegBwDepInfo : DepInfo { public ChpIntegBwDepInfo(IDataDictionary parameterSet, IDataDictionary measurement, string carrier) { } }
}

namespace Agilent.SA.Measurements.OccupiedBW
{
    public class LteAdvObw : VsaMeasurementSuper { public LteAdvObw(ApplicationBase a, MeasConfig c, MeasMode m) : base("OBW", a, c) { } }
}

namespace Agilent.SA.Measurements.Acpr
{
    public class FddLteAdvAcpr : VsaMeasurementSuper { public FddLteAdvAcpr(ApplicationBase a, MeasConfig c, MeasMode m) : base("ACP", a, c) { } }
    public class AcpMeasurementNoiseBwDepInfo : DepInfo { public AcpMeasurementNoiseBwDepInfo(IDataDictionary parameterSet, string carrier) { } }
}

namespace Agilent.SA.Measurements.Sem
{
    public class LteAdvSem : VsaMeasurementSuper { public LteAdvSem(ApplicationBase a, MeasConfig c, MeasMode m) : base("SEM", a, c) { } }
    public class SemIntegBwDepInfo : DepInfo { public SemIntegBwDepInfo(IDataDictionary parameterSet, IDataDictionary measurement, string carrier) { } }
}

namespace Agilent.SA.Measurements.SpuriousEmission
{
    public class LteAdvSpur : VsaMeasurementSuper { public LteAdvSpur(ApplicationBase a, MeasConfig c, MeasMode m) : base("SPUR", a, c) { } }
}

namespace Agilent.SA.Measurements.LtePvT
{
    public class FddLteAdvPvTMeasurement : VsaMeasurementSuper { public FddLteAdvPvTMeasurement(ApplicationBase a, MeasConfig c) : base("PVT", a, c) { } }
}

namespace Agilent.SA.Measurements.Ccdf
{
    public class LteAdvCcdf : VsaMeasurementSuper { public LteAdvCcdf(ApplicationBase a, MeasConfig c, MeasMode m) : base("PST", a, c) { } }
}

namespace Agilent.SA.Measurements.MonitorSpectrum
{
    public class LteAdvMonitorSpectrum : VsaMeasurementSuper { public LteAdvMonitorSpectrum(ApplicationBase a, MeasConfig c) : base("MON", a, c) { } }
}

namespace Agilent.SA.Measurements.Waveform
{
    public class LteAdvWaveform : VsaMeasurementSuper, IIQCaptureMeasurement { public LteAdvWaveform(ApplicationBase a, WaveformMeasConfig c) : base("WAV", a, c) { } }
}
