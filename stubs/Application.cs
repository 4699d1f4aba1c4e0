// Stand-in for xSA.exe's application framework (ApplicationBase, state factory, SCPI extender, parameter sharing,
// save/recall of the application state): a plain replacement written from the application's call sites,
// not the instrument maker's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Agilent.SA.Data;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Interfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.Scpi;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.SA.Data;
using Keysight.SA.InstConfInterfaces;

namespace Agilent.SA.Application
{
    /// <summary>Keeps the SCPI headers given to parameters; <see cref="AddTo"/> gives each a set command and a query.</summary>
    public class ScpiExtender
    {
        private readonly List<KeyValuePair<string, object>> _registrations = new List<KeyValuePair<string, object>>();

        public IEnumerable<KeyValuePair<string, object>> Registrations => _registrations;

        public void SetScpiCommand(IParameter parameter, string header) => _registrations.Add(new KeyValuePair<string, object>(header, parameter));
        public void SetScpiAlias(IParameter parameter, string header, bool set, bool query) => SetScpiCommand(parameter, header);
        public void SetArrayScpiCommand(IParameterArray array, string header, bool zeroBased) => _registrations.Add(new KeyValuePair<string, object>(header, array));
        public void SetArrayScpiAlias(IParameterArray array, string header, bool set, bool query, bool zeroBased) => SetArrayScpiCommand(array, header, zeroBased);

        public void AddTo(ScpiNode root)
        {
            foreach (var registration in _registrations)
            {
                ScpiNode leaf = root.AddPath(registration.Key);
                if (registration.Value is IParameterArray array) leaf.BindParameter(() => array.Element((int)leaf.NearestSuffix().Value - 1));
                else leaf.BindParameter(() => (IParameter)registration.Value);
            }
        }
    }

    /// <summary>Creates the application's state (parameters) into its data dictionary, with their SCPI.</summary>
    public class StateFactoryManager : IDisposable
    {
        private readonly IDataDictionary _dictionary;
        private readonly ScpiExtender _scpiExtender;

        public StateFactoryManager(IDataDictionary dictionary, ScpiExtender scpiExtender) { _dictionary = dictionary; _scpiExtender = scpiExtender; }

        public IEnumParameter<T> CreateEnumParameter<T>(string name, T defaultValue, string scpi = null) where T : struct, Enum
        {
            var parameter = new EnumParameter<T>(name, defaultValue);
            _dictionary.Add(name, parameter);
            if (scpi != null) _scpiExtender.SetScpiCommand(parameter, scpi);
            return parameter;
        }

        public T Create<T>() where T : new() => new T();

        public void Dispose() { }
    }

    public class CalcClimitsFail
    {
        public IBooleanParameter Result { get; } = new BooleanParameter(NameStringApp.CalcClimitsFail, false);

        public void AddScpi(ScpiTree tree)
        {
            ScpiNode node = tree.AddPath("CALCulate:CLIMits:FAIL");
            node.BindParameter(() => Result);
            node.Command = null;
        }
    }

    public class CalcDataCompPeak
    {
        public void AddScpi(ScpiTree tree) { }
    }

    public class SharingInfo
    {
        public SharingInfo(string scpi, List<string> subordinates, bool share, bool preset, object converter) { Scpi = scpi; Subordinates = subordinates; }
        public SharingInfo(string scpi, bool share, bool preset) : this(scpi, null, share, preset, null) { }
        public string Scpi { get; }
        public List<string> Subordinates { get; }
    }

    public static class StateSharing
    {
        public static void Configure(ApplicationBase application, Dictionary<string, SharingInfo> sharingTable) { }
    }

    public static class BackplaneTriggerParamSharing { public static void AddSharingInfo(Dictionary<string, SharingInfo> table) { } }
    public static class InternalTriggerParamSharing { public static void AddSharingInfo(Dictionary<string, SharingInfo> table) { } }
    public static class SteppedBucketsParamSharing { public static void AddSharingInfo(Dictionary<string, SharingInfo> table) { } }
    public static class GateParamFactory { public static void AddStateSharing(Dictionary<string, SharingInfo> table, bool share) { } }

    public class DependencyResolver
    {
        private readonly List<object> _infos = new List<object>();
        public void Add(object depInfo) => _infos.Add(depInfo);
        public void Init() { }
    }

    /// <summary>Base of the dependency (coupling) descriptions that the application registers.</summary>
    public class DepInfo { }

    public interface IApplication
    {
        string Name { get; }
        IDataDictionary DataDictionary { get; }
        IMeasurement CurrentMeasurement { get; }
        ICollection<IMeasurement> Measurements { get; }
        IMeasurement GetMeasurement(string name);
        event EventHandler MeasurementSwappedEvent;
    }

    /// <summary>The base of an xSA measurement application (a "mode").</summary>
    public class ApplicationBase : IApplication, IDisposable
    {
        public const string AmplitudeCorrections = "Amplitude Corrections";

        /// <summary>The instrument's platform database, as the host reads it from the instrument.</summary>
        public static readonly Hashtable PlatformDatabaseDefaults = new Hashtable
        {
            ["LOCanSweep"] = true,
            [VsaMeasurementSuper.PDB_SINGLE_ATTENUATOR] = false,
            [VsaMeasurementSuper.PDB_FREQ_MIN] = 2.0,
            [VsaMeasurementSuper.PDB_FREQ_MAX] = 26.5e9,
            ["ArbitrarySampleRate"] = false,
        };

        protected ScpiExtender _scpiExtender = new ScpiExtender();
        protected ScpiTree _scpiTree;
        protected Dictionary<string, SharingInfo> _sharingTable = new Dictionary<string, SharingInfo>();
        protected Dictionary<string, IMeasurement> _measurementContainer = new Dictionary<string, IMeasurement>();

        public ApplicationBase()
        {
            DataDictionary.Add(VsaMeasurementSuper.NAME_PLATFORM_DATABASE, new Hashtable(PlatformDatabaseDefaults));
            foreach (IParameter parameter in new IParameter[]
            {
                new NumericParameter(NameStringMeas.CenFreqOffset, 0),
                new BooleanParameter("Electrical Atten State", false),
                new EnumParameter<OnOffAuto>(NameStringApp.PreAdjustAtten, OnOffAuto.Auto),
                new NumericParameter(NameStringMeas.CenterFrequency, 1e9),
                new NumericParameter(NameStringMeas.CenterFrequencyStep, 1e6),
                new NumericParameter(NameStringPowerRf.AtteunationMech, 10, 0, 70),
                new NumericParameter(NameStringPowerRf.AtteunationMechStepSize, 2),
                new NumericParameter(NameStringPowerRf.ExtGainPreampDb, 0),
                new NumericParameter(NameStringPowerRf.ExtGainMsDb, 0) { Enabled = false, DefaultEnableState = false },
                new NumericParameter(NameStringPowerRf.ExtGainBtsDb, 0) { Enabled = false, DefaultEnableState = false },
                new NumericParameter(NameStringPowerRf.ExtGainMsLossDb, 0) { Enabled = false, DefaultEnableState = false },
                new NumericParameter(NameStringPowerRf.ExtGainBtsLossDb, 0) { Enabled = false, DefaultEnableState = false },
                new NumericParameter(NameStringRfBurstTrigger.Level, -20),
                new BooleanParameter(AmplitudeCorrections, false),
                ContinuousMode,
            })
            {
                DataDictionary.Add(parameter.Name, parameter);
            }
        }

        public string ApplicationName { get; set; }
        public string LegacyApplicationName { get; set; }
        public int HelpContext { get; set; }
        public string Name => ApplicationName;
        public string ScpiName => ApplicationName;
        public IDataDictionary DataDictionary { get; } = new DataDictionary("Application");
        public ScpiExtender ScpiExtender => _scpiExtender;
        public Dictionary<DataContainerType, IDataSerializer> DataSerializers { get; } = new Dictionary<DataContainerType, IDataSerializer>();
        public DependencyResolver DependencyResolver { get; } = new DependencyResolver();
        public IBooleanParameter ContinuousMode { get; } = new BooleanParameter("Continuous Mode", true);
        public IMeasurement CurrentMeasurement { get; private set; }
        ICollection<IMeasurement> IApplication.Measurements => _measurementContainer.Values;
        public IReadOnlyDictionary<string, SharingInfo> SharingTable => _sharingTable;

        /// <summary>Whether this is the mode selected on the instrument; set by the host.</summary>
        public bool IsSelected { get; set; }

        public event EventHandler MeasurementSwappedEvent;

        public virtual void Initialize(IApplicationInfo appInfo, string measName) { }

        public void AddMeasurement(IMeasurement measurement) => _measurementContainer.Add(measurement.Name, measurement);

        public IMeasurement GetMeasurement(string name) => name != null && _measurementContainer.TryGetValue(name, out IMeasurement m) ? m : null;

        public void SetDefaultOrSelectedMeasurement(IMeasurement defaultMeasurement, string measName) => CurrentMeasurement = GetMeasurement(measName) ?? defaultMeasurement;

        /// <summary>Selects another measurement, as the front panel's Meas key does.</summary>
        public void SelectMeasurement(string name)
        {
            IMeasurement measurement = GetMeasurement(name) ?? throw new ArgumentException("No measurement named " + name);
            if (measurement == CurrentMeasurement) return;
            CurrentMeasurement = measurement;
            MeasurementSwappedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Start()
        {
            HostLog.Write(ApplicationName + " started");
            DoStart();
        }

        public void Stop()
        {
            DoStop();
            HostLog.Write(ApplicationName + " stopped");
        }

        protected virtual void DoStart() { }
        protected virtual void DoStop() { }

        protected void SetAmplitudeCorrectionStates(bool on) => DataDictionary.SafeGet<IBooleanParameter>(AmplitudeCorrections).Value = on;

        public virtual void ContMeas()
        {
            ContinuousMode.Value = true;
            CurrentMeasurement.Resume();
        }

        /// <summary>Sets every parameter of the application and its measurements back to its default.</summary>
        public virtual void Preset(bool ieee)
        {
            PresetAll(DataDictionary);
            foreach (IMeasurement measurement in _measurementContainer.Values) PresetAll(measurement.DataDictionary);
            HostLog.Write(ApplicationName + " preset");
        }

        private static void PresetAll(IDataDictionary dictionary)
        {
            foreach (var entry in dictionary.Entries.ToList())
            {
                if (entry.Value is IParameter p) p.Preset();
                else if (entry.Value is IDataDictionary d) PresetAll(d);
            }
        }

        public virtual void RecallStateCore(IDataDictionary dictionary, Hashtable data)
        {
            var appHash = (Hashtable)data[ApplicationName];
            foreach (IMeasurement measurement in _measurementContainer.Values)
            {
                if (appHash[measurement.Name] is Hashtable measHash) measurement.RecallingState(measHash);
            }
            ((ISaveRecallable)dictionary).SetDataCollection(appHash);
        }

        /// <summary>File > Save State: the application's state, one table per measurement, written to a file.</summary>
        public void SaveState(string fileName)
        {
            Hashtable appHash = ((ISaveRecallable)DataDictionary).GetDataCollection();
            foreach (IMeasurement measurement in _measurementContainer.Values) appHash[measurement.Name] = measurement.SavingState();
            StateFile.Write(fileName, new Hashtable { [ApplicationName] = appHash });
            HostLog.Write("State saved to " + fileName);
        }

        /// <summary>File > Recall State.</summary>
        public void RecallState(string fileName)
        {
            RecallStateCore(DataDictionary, StateFile.Read(fileName));
            HostLog.Write("State recalled from " + fileName);
        }

        /// <summary>Called by the host to fill its SCPI tree.</summary>
        public void BuildScpi(ScpiTree tree) => AddScpi(tree);

        protected virtual void AddScpi(ScpiTree theTree)
        {
            _scpiTree = theTree;
            _scpiExtender.AddTo(theTree);
            theTree.AddPath("*RST").Command = Command(s => Preset(true));
            theTree.AddPath("SYSTem:PRESet").Command = Command(s => Preset(false));
            theTree.AddPath("MMEMory:STORe:STATe").Command = Command(SaveState);
            theTree.AddPath("MMEMory:LOAD:STATe").Command = Command(RecallState);
            ScpiNode continuous = theTree.AddPath("INITiate:CONTinuous");
            continuous.BindParameter(() => ContinuousMode);
            continuous.Command = Command(s =>
            {
                var on = new BooleanParameter(continuous.Mnemonic, false) { Text = s };
                if (on.Value) ContMeas();
                else ContinuousMode.Value = false;
            });
        }

        protected void AddInitPauResCommands(ScpiTree theTree)
        {
            theTree.AddPath("INITiate:PAUSe").Command = Command(s => CurrentMeasurement.Pause());
            theTree.AddPath("INITiate:RESume").Command = Command(s => CurrentMeasurement.Resume());
        }

        private static ScpiCommand Command(Action<string> action)
        {
            var text = new StringDataElement(string.Empty);
            return new ScpiCommand(new ScpiParameter[] { new StringParameter(text) { IsOptional = true } }, new CommandUIAction(action, null, text));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>The state file: one line per value, "key/key=Type:value".</summary>
    public static class StateFile
    {
        public static void Write(string fileName, Hashtable data)
        {
            var lines = new List<string>();
            WriteTable(lines, string.Empty, data);
            File.WriteAllLines(fileName, lines);
        }

        private static void WriteTable(List<string> lines, string prefix, Hashtable table)
        {
            foreach (DictionaryEntry e in table)
            {
                if (e.Value is Hashtable nested) WriteTable(lines, prefix + e.Key + "/", nested);
                else lines.Add(prefix + e.Key + "=" + e.Value.GetType().FullName + ":" + Convert.ToString(e.Value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        public static Hashtable Read(string fileName)
        {
            var data = new Hashtable();
            foreach (string line in File.ReadAllLines(fileName).Where(l => l.Trim().Length > 0))
            {
                int equals = line.IndexOf('=');
                int colon = line.IndexOf(':', equals);
                string[] path = line.Substring(0, equals).Split('/');
                Type type = Type.GetType(line.Substring(equals + 1, colon - equals - 1), true);
                string text = line.Substring(colon + 1);
                Hashtable table = data;
                foreach (string key in path.Take(path.Length - 1)) table = (Hashtable)(table[key] ?? (table[key] = new Hashtable()));
                table[path.Last()] = type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            return data;
        }
    }
}
