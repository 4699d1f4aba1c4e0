// Stand-in for the xSA framework's data layer (data dictionaries, parameters, save/recall of values):
// a plain replacement written from the application's call sites, not the instrument maker's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using Agilent.SA.Interfaces;
using Agilent.SA.Types;

namespace Agilent.SA.Types
{
    public enum OnOffAuto { Off, On, Auto }
    public enum SaveRecall { On, Off }
    public enum ExtGain { Ms, Bts }
    public enum RadioDevice { Bts, Ms, Preamp }
    public enum DataSourceSoapp { Instrument, Recording }
}

namespace Agilent.SA.Interfaces
{
    public interface IParameter
    {
        string Name { get; }
        bool Enabled { get; set; }
        bool DefaultEnableState { get; set; }
        bool AllowReentrantCalls { get; set; }
        SaveRecall SaveRecallType { get; set; }
        object ValueObject { get; set; }
        /// <summary>The value as SCPI and the front panel show and enter it; entry is refused while disabled.</summary>
        string Text { get; set; }
        event EventHandler ValueChanged;
        void Preset();
    }

    public interface IParameter<T> : IParameter
    {
        T Value { get; set; }
        T DefaultValue { get; set; }
    }

    public interface IFrequencyParameter : IParameter<double>
    {
        double MinValue { get; set; }
        double MaxValue { get; set; }
        object StepProvider { get; set; }
        object RpgProvider { get; set; }
        object EntryQuantizer { get; set; }
        object Accuracy { get; set; }
        string FormatString { get; set; }
    }

    public interface IAmplitudeParameter : IFrequencyParameter { }
    public interface IRelativeAmplitudeParameter : IFrequencyParameter { }
    public interface IBooleanParameter : IParameter<bool> { }
    public interface IOnOffParameter : IBooleanParameter { }

    public interface IIntParameter : IParameter<int>
    {
        int MinValue { get; set; }
        int MaxValue { get; set; }
    }

    public class EnumMemberInfo
    {
        public bool Enabled { get; set; } = true;
        public bool DefaultEnableState { get; set; } = true;
    }

    public interface IEnumParameter : IParameter
    {
        Enum Value { get; set; }
        Enum DefaultValue { get; set; }
        EnumMemberInfo GetEnumMemberInfo(Enum member);
    }

    public interface IEnumParameter<T> : IEnumParameter where T : struct, Enum
    {
        new T Value { get; set; }
    }

    public interface IParameterArray
    {
        string Name { get; }
        int Length { get; }
        IParameter Element(int index);
    }

    public interface IEnumParameterArray : IParameterArray
    {
        IEnumParameter this[int index] { get; }
        Enum DefaultValue { get; set; }
    }

    public interface IFrequencyParameterArray : IParameterArray
    {
        IFrequencyParameter this[int index] { get; }
    }
}

namespace Agilent.SA.Data
{
    public interface IDataDictionary
    {
        string Name { get; }
        IDataDictionary Parent { get; set; }
        object this[string name] { get; set; }
        T SafeGet<T>(string name) where T : class;
        void Add(string name, object value);
        bool Contains(string name);
        IEnumerable<KeyValuePair<string, object>> Entries { get; }
    }

    public interface ISaveRecallable
    {
        Hashtable GetDataCollection();
        void SetDataCollection(Hashtable data);
    }

    /// <summary>Named entries: parameters, nested dictionaries and any other object.</summary>
    public class DataDictionary : IDataDictionary, ISaveRecallable
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public DataDictionary(string name) { Name = name; }

        public string Name { get; }
        public IDataDictionary Parent { get; set; }
        public IEnumerable<KeyValuePair<string, object>> Entries => _entries;

        public object this[string name]
        {
            get { int i = IndexOf(name); return i < 0 ? null : _entries[i].Value; }
            set { int i = IndexOf(name); if (i < 0) _entries.Add(new KeyValuePair<string, object>(name, value)); else _entries[i] = new KeyValuePair<string, object>(name, value); }
        }

        public T SafeGet<T>(string name) where T : class => this[name] as T;

        public void Add(string name, object value)
        {
            if (Contains(name)) throw new ArgumentException("An entry named '" + name + "' already exists");
            this[name] = value;
        }

        public bool Contains(string name) => IndexOf(name) >= 0;

        private int IndexOf(string name) => _entries.FindIndex(e => e.Key == name);

        public Hashtable GetDataCollection()
        {
            var data = new Hashtable();
            foreach (var e in _entries)
            {
                if (e.Value is IParameter p && p.SaveRecallType != SaveRecall.Off) data[e.Key] = p.ValueObject;
                else if (e.Value is ISaveRecallable d) data[e.Key] = d.GetDataCollection();
            }
            return data;
        }

        public void SetDataCollection(Hashtable data)
        {
            foreach (DictionaryEntry e in data)
            {
                object entry = this[(string)e.Key];
                if (entry is IParameter p && !(e.Value is Hashtable)) p.ValueObject = e.Value;
                else if (entry is ISaveRecallable d && e.Value is Hashtable h) d.SetDataCollection(h);
            }
        }
    }

    /// <summary>Collects the parameters that an object exposes as properties into a dictionary.</summary>
    public static class DataCollector
    {
        public static void Collect(object source, object target, bool addScpi, Agilent.SA.Application.ScpiExtender scpiExtender)
        {
            IDataDictionary dictionary = target as IDataDictionary ?? ((Agilent.SA.Application.ApplicationBase)target).DataDictionary;
            foreach (PropertyInfo property in source.GetType().GetProperties())
            {
                object value = property.GetValue(source);
                if (value is IParameter p) dictionary.Add(p.Name, p);
                else if (value is IParameterArray a) dictionary.Add(a.Name, a);
            }
        }
    }

    public class Parameter<T> : IParameter<T>
    {
        private T _value;
        private T _default;

        public Parameter(string name, T defaultValue) { Name = name; _value = _default = defaultValue; }

        public string Name { get; }
        public bool Enabled { get; set; } = true;
        public bool DefaultEnableState { get; set; } = true;
        public bool AllowReentrantCalls { get; set; }
        public SaveRecall SaveRecallType { get; set; }
        public event EventHandler ValueChanged;

        public T Value
        {
            get => _value;
            set
            {
                T v = Limit(value);
                if (Equals(v, _value)) return;
                _value = v;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public T DefaultValue { get => _default; set => _default = value; }

        public object ValueObject
        {
            get => Value;
            set => Value = value is T t ? t : Parse(value.ToString());
        }

        public string Text
        {
            get => Format(Value);
            set
            {
                if (!Enabled) throw new InvalidOperationException("-221,Settings conflict;" + Name + " is disabled");
                Value = Parse(value.Trim().Trim('"'));
            }
        }

        public void Preset() { Value = DefaultValue; Enabled = DefaultEnableState; }

        protected virtual T Limit(T value) => value;
        protected virtual string Format(T value) => Convert.ToString(value, CultureInfo.InvariantCulture);
        protected virtual T Parse(string text) => (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        public override string ToString() => Name + " = " + Text;
    }

    /// <summary>Frequency, amplitude and relative amplitude parameters: values are held within MinValue..MaxValue.</summary>
    public class NumericParameter : Parameter<double>, IAmplitudeParameter, IRelativeAmplitudeParameter
    {
        private static readonly Regex Number = new Regex(@"^([-+]?[0-9.]+(?:[eE][-+]?[0-9]+)?)\s*(GHz|MHz|kHz|Hz|dBm|dB)?$", RegexOptions.IgnoreCase);

        public NumericParameter(string name, double defaultValue, double min = double.MinValue, double max = double.MaxValue)
            : base(name, defaultValue) { MinValue = min; MaxValue = max; }

        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public object StepProvider { get; set; }
        public object RpgProvider { get; set; }
        public object EntryQuantizer { get; set; }
        public object Accuracy { get; set; }
        public string FormatString { get; set; }

        protected override double Limit(double value) => Math.Max(MinValue, Math.Min(MaxValue, value));

        protected override double Parse(string text)
        {
            Match m = Number.Match(text);
            if (!m.Success) throw new FormatException("-224,Illegal parameter value;" + text);
            string unit = m.Groups[2].Value.ToUpperInvariant();
            return double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) * (unit == "GHZ" ? 1e9 : unit == "MHZ" ? 1e6 : unit == "KHZ" ? 1e3 : 1);
        }
    }

    public class IntParameter : Parameter<int>, IIntParameter
    {
        public IntParameter(string name, int defaultValue, int min, int max) : base(name, defaultValue) { MinValue = min; MaxValue = max; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        protected override int Limit(int value) => Math.Max(MinValue, Math.Min(MaxValue, value));
    }

    public class BooleanParameter : Parameter<bool>, IOnOffParameter
    {
        public BooleanParameter(string name, bool defaultValue) : base(name, defaultValue) { }
        protected override string Format(bool value) => value ? "1" : "0";

        protected override bool Parse(string text)
        {
            switch (text.ToUpperInvariant())
            {
                case "1": case "ON": case "TRUE": return true;
                case "0": case "OFF": case "FALSE": return false;
                default: throw new FormatException("-224,Illegal parameter value;" + text);
            }
        }
    }

    public class EnumParameter<T> : Parameter<T>, IEnumParameter<T> where T : struct, Enum
    {
        private readonly Dictionary<T, EnumMemberInfo> _members = new Dictionary<T, EnumMemberInfo>();

        public EnumParameter(string name, T defaultValue) : base(name, defaultValue)
        {
            foreach (T member in Enum.GetValues(typeof(T))) _members[member] = new EnumMemberInfo();
        }

        Enum IEnumParameter.Value { get => Value; set => Value = (T)(object)value; }
        Enum IEnumParameter.DefaultValue { get => DefaultValue; set => DefaultValue = (T)(object)value; }
        public EnumMemberInfo GetEnumMemberInfo(Enum member) => _members[(T)(object)member];
        protected override string Format(T value) => value.ToString().ToUpperInvariant();

        protected override T Parse(string text)
        {
            if (!Enum.TryParse(text, true, out T member) || !Enum.IsDefined(typeof(T), member))
                throw new FormatException("-224,Illegal parameter value;" + text);
            if (!_members[member].Enabled) throw new InvalidOperationException("-221,Settings conflict;" + text + " is not available");
            return member;
        }
    }

    public class EnumParameterArray<T> : IEnumParameterArray where T : struct, Enum
    {
        private readonly EnumParameter<T>[] _items;

        public EnumParameterArray(string name, int length, T defaultValue)
        {
            Name = name;
            _items = new EnumParameter<T>[length];
            for (int i = 0; i < length; i++) _items[i] = new EnumParameter<T>(name + i, defaultValue);
        }

        public string Name { get; }
        public int Length => _items.Length;
        public IParameter Element(int index) => _items[index];
        public IEnumParameter this[int index] => _items[index];

        public Enum DefaultValue
        {
            get => _items[0].DefaultValue;
            set { foreach (IEnumParameter item in _items) item.DefaultValue = value; }
        }
    }

    public class FrequencyParameterArray : IFrequencyParameterArray
    {
        private readonly NumericParameter[] _items;

        public FrequencyParameterArray(string name, int length, double defaultValue, double min, double max)
        {
            Name = name;
            _items = new NumericParameter[length];
            for (int i = 0; i < length; i++) _items[i] = new NumericParameter(name + i, defaultValue, min, max);
        }

        public string Name { get; }
        public int Length => _items.Length;
        public IParameter Element(int index) => _items[index];
        public IFrequencyParameter this[int index] => _items[index];
    }
}
