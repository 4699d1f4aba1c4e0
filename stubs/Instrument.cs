// Stand-in for the instrument and xSA.exe's services (service provider, save/recall service, licences, product
// facts, platform utilities): a plain replacement written from the application's call sites, not the maker's code.
// Every licence check refuses; instrument facts are host settings with ordinary defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.Data;
using Agilent.SA.Interfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.Measurements.VSA;

namespace Agilent.SA.InstInterfaces
{
    public interface IApplicationInfo { }
    public class ApplicationInfo : IApplicationInfo { }
    public interface IMessageService { }
    public class MessageService : IMessageService { }

    public interface ISystemApplication
    {
        string Model { get; }
    }

    public class SystemApplication : ISystemApplication
    {
        public string Model { get; set; } = "N9020B";
    }

    public interface ISaveRecallService
    {
        void DoRecallPresetMaskFile(string fileName);
    }

    /// <summary>What the host shows of the stand-in's work (recalled files, opened panels, start and stop).</summary>
    public static class HostLog
    {
        public static TextWriter Out { get; set; } = Console.Out;
        public static void Write(string line) => Out.WriteLine(line);
    }

    public class SaveRecallService : ISaveRecallService, ISaveRecallUI
    {
        public Dictionary<string, object> Registered { get; } = new Dictionary<string, object>();

        public void DoRecallPresetMaskFile(string fileName)
        {
            int length = File.ReadAllBytes(fileName).Length;
            HostLog.Write("Mask file recalled: " + fileName + " (" + length + " bytes)");
        }

        public void Register(SaveRecallPanelType type, string applicationName, object panel) => Registered[type + ":" + applicationName] = panel;
    }

    public static class InstrumentServiceProvider
    {
        private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>
        {
            [typeof(ISaveRecallService)] = new SaveRecallService(),
            [typeof(IMessageService)] = new MessageService(),
            [typeof(ISystemApplication)] = new SystemApplication(),
        };

        public static T GetService<T>() where T : class => Services.TryGetValue(typeof(T), out object service) ? (T)service : null;
        public static void AddService<T>(T service) where T : class => Services[typeof(T)] = service;
    }
}

namespace Agilent.SA.AppCommon
{
    public enum SaveRecallPanelType { Import, Export }

    public interface ISaveRecallUI
    {
        void Register(SaveRecallPanelType type, string applicationName, object panel);
    }
}

namespace Agilent.SA.LogicalLicenseInterfaces
{
    public interface ILogicalLicenseInfo { }

    public interface ILogicalLicenseHandler
    {
        ILogicalLicenseInfo GetLicenseInfo(string feature);
    }
}

namespace Agilent.SA.LicenseHandlerInterfaces
{
    public static class LicenseHandlerHelper
    {
        public static ILogicalLicenseHandler GetLicenseHandler() => new NoLicenseHandler();

        /// <summary>The stand-in holds no licence.</summary>
        private class NoLicenseHandler : ILogicalLicenseHandler
        {
            public ILogicalLicenseInfo GetLicenseInfo(string feature) => null;
        }
    }
}

namespace Agilent.SA.Utils
{
    public enum ProductFamilyEnum { XSeries, TwoPort, Vxt89621, M8196 }
    public enum XFamilyMarket { OnePort }

    public static class ProductNames
    {
        public static bool ProductFamilyHasAttribute(ProductFamilyEnum family, XFamilyMarket attribute) =>
            attribute == XFamilyMarket.OnePort && family == ProductFamilyEnum.M8196;
    }

    public static class LicenseUtil
    {
        /// <summary>The instrument's product family; set by the host.</summary>
        public static ProductFamilyEnum InstrumentProductFamily { get; set; } = ProductFamilyEnum.XSeries;

        /// <summary>The instrument's file-system security state (not a licence): an ordinary instrument allows disk access.</summary>
        public static bool IsDiskAccessAllowed { get; set; } = true;

        /// <summary>No VSA radio licence is held.</summary>
        public static bool IsRadioDeviceRestricted(out bool isVsaRadio, out bool isInternalVsaUseOnly)
        {
            isVsaRadio = false;
            isInternalVsaUseOnly = false;
            return true;
        }
    }

    public static class IoUtils
    {
        public static bool AttenIsAvailable => true;
        public static bool InternalPreampAvailable => true;
        public static bool PreselScpiAvailable => true;
        public static bool RFInputPowerRangingAvailable => true;
    }

    /// <summary>The appSettings of the assembly that creates it (its own .config file).</summary>
    public class AssemblySettings
    {
        private readonly KeyValueConfigurationCollection _settings;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AssemblySettings()
        {
            _settings = ConfigurationManager.OpenExeConfiguration(Assembly.GetCallingAssembly().Location).AppSettings.Settings;
        }

        public string this[string key] => _settings[key]?.Value;
    }
}

namespace Agilent.SA.Utils.IO
{
    public static class SaveRecallHelper
    {
        /// <summary>The instrument's data root; set by the host.</summary>
        public static string DataRoot { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Instrument");

        public static string GetDataDefaultDirectory(string scpiName) => Path.Combine(DataRoot, scpiName, "data");
    }
}

namespace Agilent.SA.Utils.vsa
{
    public static class IFPathStateHelpers
    {
        public static bool IsArbitrarySampleRateActive(IDataDictionary measurementDictionary) =>
            measurementDictionary.Parent?.SafeGet<Hashtable>(VsaMeasurementSuper.NAME_PLATFORM_DATABASE)?["ArbitrarySampleRate"] as bool? ?? false;
    }

    public static class FreqAdjUtilities
    {
        public static void OffsetMaxValueFromDbMax(IFrequencyParameter parameter, Hashtable platformDatabase, double offset) =>
            parameter.MaxValue = (double)platformDatabase[VsaMeasurementSuper.PDB_FREQ_MAX] + offset;

        public static void OffsetMinValueFromDbMin(IFrequencyParameter parameter, Hashtable platformDatabase, double offset) =>
            parameter.MinValue = (double)platformDatabase[VsaMeasurementSuper.PDB_FREQ_MIN] - offset;

        public static double SnapToValidRFCenterFreq(double frequency, Hashtable platformDatabase) =>
            Math.Max((double)platformDatabase[VsaMeasurementSuper.PDB_FREQ_MIN], Math.Min((double)platformDatabase[VsaMeasurementSuper.PDB_FREQ_MAX], frequency));

        public static void InitializeDefaultAndValue(IFrequencyParameter parameter, double value, Agilent.SA.FrameworkPresentation.SignalInput input) =>
            parameter.Value = parameter.DefaultValue = value;
    }
}

namespace Agilent.SA.Utils.LteAdv
{
    public enum FddLteAdvType { FddVsaAppStart, Fdd2ComponentCarriers, EmtcAnalysisMeasurement, BerMeasurement, CodBerMeasurement }

    public static class LteAdvUtils
    {
        /// <summary>No enhanced licence is held.</summary>
        public static bool CheckEnhancedLicense(FddLteAdvType feature) => false;
    }

    public static class LteAdvNameStrings
    {
        public static readonly string[] LteAdvPowerMeasParamSet = { "PowerMeasParamSet0", "PowerMeasParamSet1", "PowerMeasParamSet2", "PowerMeasParamSet3", "PowerMeasParamSet4" };
    }
}

namespace Agilent.SA.Vsa.Utilities
{
    public class DataRegistersStep
    {
        public DataRegistersStep(int count) { }
    }

    public static class FixedCfStepHelper
    {
        public static void ConfigDepInfo(ApplicationBase application) { }
    }
}

namespace Agilent.SA.FrameworkPresentation
{
    public enum SignalInput { LowBand, HighBand }

    public class MechAttenStepProvider { public MechAttenStepProvider(IRelativeAmplitudeParameter stepSize) { } }
    public class MechAttenRpgProvider { public MechAttenRpgProvider(IRelativeAmplitudeParameter stepSize) { } }
    public class MechAttenQuantizationProvider { public MechAttenQuantizationProvider(IRelativeAmplitudeParameter stepSize) { } }
}

namespace Keysight.SA.AppCommon
{
    public class CellCommCenterFrequencyStepProvider { public CellCommCenterFrequencyStepProvider(IDataDictionary dictionary) { } }
    public class CellCommCenterFrequencyRpgProvider { public CellCommCenterFrequencyRpgProvider(IDataDictionary dictionary, double divisions) { } }
    public class CFStepStepProvider { public CFStepStepProvider(IDataDictionary dictionary) { } }
    public class CellCommCFStepRpgProvider { public CellCommCFStepRpgProvider(IFrequencyParameter step) { } }
}

namespace Agilent.SA.Serialize
{
    public enum DataContainerType { FddLteAdvCevmFormatParameterSet, FddLteAdvModulationAnalysisFormatParameterSet }
    public interface IDataSerializer { }
}
