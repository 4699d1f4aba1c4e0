// Stand-in for the instrument's SCPI parser (Keysight CCL UI and SCPI API): a tree of nodes with the SCPI header
// grammar the application writes, written from the application's call sites, not the instrument maker's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Agilent.SA.Interfaces;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.UIAdapters;

namespace Keysight.Ccl.Api.UI
{
    public class DataElement
    {
        public DataElement(object value) { Value = value; }
        public object Value { get; set; }
    }

    public class StringDataElement : DataElement { public StringDataElement(string value) : base(value) { } }
    public class EnumDataElement : DataElement { public EnumDataElement(Enum value) : base(value) { } }

    public class FrequencyDataElement : DataElement
    {
        public FrequencyDataElement(double value, object accuracy, NumericConstraint min, NumericConstraint max) : base(value) { }
    }

    /// <summary>The numeric suffix of a header node: "&lt;n&gt;" allows 1..n, "&lt;a,b&gt;" allows a..b.</summary>
    public class NumericSuffixDataElement : DataElement
    {
        public NumericSuffixDataElement(int max) : this(1, max) { }
        public NumericSuffixDataElement(int min, int max) : base(min) { Min = min; Max = max; }
        public int Min { get; }
        public int Max { get; }
    }

    public struct NumericConstraint
    {
        public double Value;
        public static explicit operator NumericConstraint(double value) => new NumericConstraint { Value = value };
    }

    public static class AccuracyFactory
    {
        public static object Fixed(int digits) => "F" + digits;
        public static object Complex(int digits, int fixedDigits) => "G" + digits;
    }
}

namespace Keysight.Ccl.Api.UI.UIAdapters
{
    public class CommandUIAction
    {
        private readonly Delegate _action;
        private readonly DataElement[] _arguments;

        public CommandUIAction(Delegate action, object enabled, params DataElement[] arguments) { _action = action; _arguments = arguments; }

        public object Invoke() => Call(_action, _arguments);

        internal static object Call(Delegate action, DataElement[] arguments)
        {
            try
            {
                return action.DynamicInvoke(arguments.Select(a => a.Value).ToArray());
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }

    public class QueryUIAction
    {
        private readonly Delegate _query;
        private readonly DataElement _result;
        private readonly DataElement[] _arguments;

        public QueryUIAction(Delegate query, DataElement result, params DataElement[] arguments) { _query = query; _result = result; _arguments = arguments; }

        public void Invoke() => _result.Value = CommandUIAction.Call(_query, _arguments);
    }
}

namespace Keysight.Ccl.Api.UI.Scpi
{
    public class ScpiException : Exception
    {
        public ScpiException(string message) : base(message) { }
    }

    public abstract class ScpiParameter
    {
        protected ScpiParameter(DataElement element) { Element = element; }
        public DataElement Element { get; }
        public bool IsOptional { get; set; }
        public abstract void Parse(string text);
        public virtual string Format() => Convert.ToString(Element.Value, CultureInfo.InvariantCulture);
    }

    public class StringParameter : ScpiParameter
    {
        public StringParameter(DataElement element) : base(element) { }
        public override void Parse(string text) => Element.Value = text.Trim().Trim('"', '\'');
    }

    public class EnumParameter : ScpiParameter
    {
        public EnumParameter(EnumDataElement element) : base(element) { }

        public override void Parse(string text)
        {
            Type type = Element.Value.GetType();
            string name = Enum.GetNames(type).FirstOrDefault(n => string.Equals(n, text.Trim(), StringComparison.OrdinalIgnoreCase));
            if (name == null) throw new ScpiException("-224,Illegal parameter value;" + text.Trim());
            Element.Value = Enum.Parse(type, name);
        }

        public override string Format() => Element.Value.ToString().ToUpperInvariant();
    }

    public class ScpiNumericParameter<T> : ScpiParameter
    {
        public ScpiNumericParameter(DataElement element) : base(element) { }
        public override void Parse(string text) => Element.Value = Convert.ChangeType(text.Trim(), typeof(T), CultureInfo.InvariantCulture);
    }

    public class ScpiCommand
    {
        private readonly ScpiParameter[] _parameters;
        private readonly CommandUIAction _action;

        public ScpiCommand(ScpiParameter[] parameters, CommandUIAction action) { _parameters = parameters ?? new ScpiParameter[0]; _action = action; }

        public void Execute(string arguments)
        {
            List<string> values = Regex.Matches(arguments, "\"[^\"]*\"|'[^']*'|[^,]+").Cast<Match>().Select(m => m.Value.Trim()).Where(v => v.Length > 0).ToList();
            if (values.Count > _parameters.Length) throw new ScpiException("-108,Parameter not allowed");
            for (int i = 0; i < _parameters.Length; i++)
            {
                if (i < values.Count) _parameters[i].Parse(values[i]);
                else if (!_parameters[i].IsOptional) throw new ScpiException("-109,Missing parameter");
            }
            _action.Invoke();
        }
    }

    public class ScpiQuery
    {
        private readonly QueryUIAction _action;
        private readonly ScpiParameter _result;

        public ScpiQuery(ScpiParameter[] parameters, QueryUIAction action, ScpiParameter result) { _action = action; _result = result; }

        public string Execute()
        {
            _action.Invoke();
            return _result.Format();
        }
    }

    /// <summary>A header node; the mnemonic's upper-case part is its short form, the whole word its long form.</summary>
    public class ScpiNode
    {
        private static readonly Regex HeaderPart = new Regex(@"(\[?):?([A-Za-z*]+)(?:<(\d*)(?:,(\d+))?>)?\]?");
        private readonly List<ScpiNode> _children = new List<ScpiNode>();

        public ScpiNode(string mnemonic, ScpiCommand command, ScpiQuery query) { Mnemonic = mnemonic; Command = command; Query = query; }

        public string Mnemonic { get; }
        public bool Optional { get; set; }
        public NumericSuffixDataElement NumericSuffix { get; set; }
        public ScpiCommand Command { get; set; }
        public ScpiQuery Query { get; set; }
        public ScpiNode Parent { get; private set; }

        public void AddChild(ScpiNode child)
        {
            child.Parent = this;
            _children.Add(child);
        }

        /// <summary>Finds the node of a header as the application writes it, e.g. "[:SENSe]:CCARrier".</summary>
        public ScpiNode FindNode(string header)
        {
            ScpiNode node = this;
            foreach (Match part in HeaderPart.Matches(header))
            {
                node = node._children.FirstOrDefault(c => string.Equals(c.Mnemonic, part.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
                if (node == null) return null;
            }
            return node;
        }

        /// <summary>Finds or creates the nodes of a header such as "[:SENSe]:CCARrier&lt;0,4&gt;:REFerence" and returns the last.</summary>
        public ScpiNode AddPath(string header)
        {
            ScpiNode node = this;
            foreach (Match part in HeaderPart.Matches(header))
            {
                string mnemonic = part.Groups[2].Value;
                ScpiNode child = node._children.FirstOrDefault(c => c.Mnemonic == mnemonic);
                if (child == null)
                {
                    child = new ScpiNode(mnemonic, null, null) { Optional = part.Groups[1].Value == "[" };
                    if (part.Groups[4].Success) child.NumericSuffix = new NumericSuffixDataElement(int.Parse(part.Groups[3].Value), int.Parse(part.Groups[4].Value));
                    else if (part.Groups[3].Length > 0) child.NumericSuffix = new NumericSuffixDataElement(int.Parse(part.Groups[3].Value));
                    node.AddChild(child);
                }
                node = child;
            }
            return node;
        }

        /// <summary>Gives this node a set command and a query for the parameter that <paramref name="resolve"/> returns.</summary>
        public void BindParameter(Func<IParameter> resolve)
        {
            var text = new StringDataElement(string.Empty);
            Command = new ScpiCommand(new ScpiParameter[] { new StringParameter(text) }, new CommandUIAction(new Action<string>(s => resolve().Text = s), null, text));
            Query = new ScpiQuery(null, new QueryUIAction(new Func<string>(() => resolve().Text), text), new StringParameter(text));
        }

        /// <summary>The nearest numeric suffix on the way from this node to the root.</summary>
        public NumericSuffixDataElement NearestSuffix() => NumericSuffix ?? Parent?.NearestSuffix();

        private bool Matches(string token)
        {
            Match m = Regex.Match(token, @"^(.*?)(\d*)$");
            string word = m.Groups[1].Value.ToUpperInvariant();
            string shortForm = new string(Mnemonic.TakeWhile(c => !char.IsLower(c)).ToArray()).ToUpperInvariant();
            if (word != shortForm && word != Mnemonic.ToUpperInvariant()) return false;
            if (NumericSuffix == null) return m.Groups[2].Length == 0;
            int suffix = m.Groups[2].Length == 0 ? NumericSuffix.Min : int.Parse(m.Groups[2].Value);
            if (suffix < NumericSuffix.Min || suffix > NumericSuffix.Max) throw new ScpiException("-114,Header suffix out of range;" + token);
            NumericSuffix.Value = suffix;
            return true;
        }

        private ScpiNode Resolve(string[] tokens, int index)
        {
            if (index == tokens.Length) return this;
            foreach (ScpiNode child in _children)
            {
                ScpiNode found = (child.Matches(tokens[index]) ? child.Resolve(tokens, index + 1) : null)
                    ?? (child.Optional ? child.Resolve(tokens, index) : null);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Executes one SCPI line; returns the answer of a query, else null.</summary>
        public string Execute(string line)
        {
            line = line.Trim();
            int space = line.IndexOfAny(new[] { ' ', '\t' });
            string header = space < 0 ? line : line.Substring(0, space);
            string arguments = space < 0 ? string.Empty : line.Substring(space + 1);
            bool isQuery = header.EndsWith("?");
            ScpiNode node = Resolve(header.TrimEnd('?').TrimStart(':').Split(':'), 0);
            if (node == null || (isQuery ? node.Query == null : node.Command == null)) throw new ScpiException("-113,Undefined header;" + header);
            if (isQuery) return node.Query.Execute();
            node.Command.Execute(arguments);
            return null;
        }
    }

    public class ScpiTree : ScpiNode
    {
        public ScpiTree() : base(string.Empty, null, null) { }
    }
}
