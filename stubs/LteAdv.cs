// Stand-in for the LTE-Advanced common library (carrier information, demodulation and power parameter sets,
// carrier configuration presets, panels): a plain replacement written from the application's call sites,
// not the instrument maker's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.Data;
using Agilent.SA.Interfaces;
using Agilent.SA.Measurements.Interfaces.MultiCarrier;
using Agilent.SA.Measurements.LteAdvCommon;
using Agilent.SA.Measurements.LteAdvEvm;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Utils.LteAdv;
using Keysight.Ccl.Api.UI.Scpi;

namespace Agilent.SA.Measurements.LteAdvCommon
{
    public enum LteBWType { BW1_4, BW3, BW5, BW10, BW15, BW20 }
    public enum LteStandards { Fdd20MHz, Fdd20MHz20MHz, Fdd10MHz10MHz, Fdd10MHz20MHz, Fdd15MHz15MHz, Fdd15MHz20MHz, Cat_m1 }
    public enum LteLinkType { Downlink, Uplink }
    public enum LteAdvExtendedCarrier { Cc0, Cc1, Cc2, Cc3, Cc4, Bwcc }

    public static class LteAdvEntireCarrierInfo
    {
        public enum LteAdvMode { Fdd, Tdd }

        public const int MaxComponentCarrierNumber = 5;

        public static LteAdvMode Mode { get; set; }
        public static double RFBWCenterFrequency { get; set; }

        /// <summary>Creates the carrier, sub-block and demodulation parameters of the application.</summary>
        public static void CreateLteAdvEntireCarrierInfo(ApplicationBase application, int maxComponentCarriers)
        {
            IDataDictionary d = application.DataDictionary;
            RFBWCenterFrequency = (double)d.SafeGet<Hashtable>(VsaMeasurementSuper.NAME_PLATFORM_DATABASE)[VsaMeasurementSuper.PDB_CF_DEFAULT];
            d.Add(NameStringMultiCarrier.NumComponentCarriers, new IntParameter(NameStringMultiCarrier.NumComponentCarriers, 1, 1, maxComponentCarriers));
            d.Add(NameStringApp.SubBlockBandWidthArray, new FrequencyParameterArray(NameStringApp.SubBlockBandWidthArray, 2, 20e6, 0, 1e10));
            d.Add(NameStringApp.SubBlockCenterFreqArray, new FrequencyParameterArray(NameStringApp.SubBlockCenterFreqArray, 2, RFBWCenterFrequency, 0, 1e11));
            foreach (IParameter p in new IParameter[]
            {
                new NumericParameter(NameStringApp.SubBlockGap, 0, 0, 1e10),
                new NumericParameter(NameStringApp.LteAdvRFBWCenterFrequency, RFBWCenterFrequency),
                new EnumParameter<LteLinkType>("DemodLTELinkType", LteLinkType.Downlink),
                new BooleanParameter("DemodEMTCAnalysis", false),
                new EnumParameter<LteStandards>("ModeLTEPresetToStandardState", LteStandards.Fdd20MHz),
                new BooleanParameter(NameStringApp.CevmUlUncodedBerEnable, true),
                new BooleanParameter(NameStringApp.CevmUlCodedBerEnable, true),
            })
            {
                d.Add(p.Name, p);
            }
        }
    }

    public class LteAdvParametersAdapter : ICommonParametersAdapter
    {
        public LteAdvParametersAdapter(IDataDictionary dictionary) { }
    }

    public class LteAdvFreqPanelInfo : SoftPanel
    {
        public static SoftPanelActivationInfo CreateActivationInfo(bool monitorSpectrum, bool tdd) =>
            new SoftPanelActivationInfo(typeof(LteAdvFreqPanelInfo), new object[] { monitorSpectrum, tdd });
    }

    public class LteAdvModeSetupPanelInfo : SoftPanel { }
    public class LteAdvImportDataPanelInfo : SoftPanel { }

    public class LteAdvExportDataPanelInfo : SoftPanel
    {
        public LteAdvExportDataPanelInfo(IDataDictionary dictionary, ApplicationView view) { }
    }

    public class InstigationDepInfo : DepInfo { public InstigationDepInfo(IParameter parameter, string name) { } }
    public class NumberOfComponentCarriersDepInfo : DepInfo { public NumberOfComponentCarriersDepInfo(IDataDictionary d) { } }
    public class EMTCAnalysisDepInfo : DepInfo { public EMTCAnalysisDepInfo(IDataDictionary d) { } }
    public class SelectedComponentCarrierDepInfo : DepInfo { public SelectedComponentCarrierDepInfo(IDataDictionary d) { } }
    public class ComponentCarrierFreqOffsetDepInfo : DepInfo { public ComponentCarrierFreqOffsetDepInfo(IDataDictionary d) { } }
    public class DemodLteBWDepInfo : DepInfo { public DemodLteBWDepInfo(IDataDictionary d) { } }
    public class CarrierRefFrequencyDepInfo : DepInfo { public CarrierRefFrequencyDepInfo(IDataDictionary d) { } }
    public class AppCenterFrequencyDepInfo : DepInfo { public AppCenterFrequencyDepInfo(IDataDictionary d) { } }
    public class CenterFrequencyAutoDepInfo : DepInfo { public CenterFrequencyAutoDepInfo(IDataDictionary d) { } }
    public class CenterFrequencyOffsetDepInfo : DepInfo { public CenterFrequencyOffsetDepInfo(IDataDictionary d) { } }
    public class SubBlockDepInfo : DepInfo { public SubBlockDepInfo(IDataDictionary d) { } }
    public class LteAdvRFBWDepInfo : DepInfo { public LteAdvRFBWDepInfo(IDataDictionary d) { } }
    public class TddConfigRelativeToComponentCarrierDepInfo : DepInfo { public TddConfigRelativeToComponentCarrierDepInfo(IDataDictionary d) { } }
    public class RadioDeviceDepInfo : DepInfo { public RadioDeviceDepInfo(IDataDictionary d) { } }
    public class PresetToStandardDepInfo : DepInfo { public PresetToStandardDepInfo(IDataDictionary d) { } }
    public class ModeOfOperationsDepInfo : DepInfo { public ModeOfOperationsDepInfo(IDataDictionary d) { } }
}

namespace Agilent.SA.Measurements.Interfaces.MultiCarrier
{
    public class MultiCarrierArrayDepInfo : DepInfo { public MultiCarrierArrayDepInfo(IDataDictionary d) { } }
}

namespace Agilent.SA.LteAdv
{
    /// <summary>Manages the per-carrier power (swept) measurement parameter sets; creates the demodulation bandwidths they use.</summary>
    public class LteAdvSAMManager
    {
        public LteAdvSAMManager(IDataDictionary dictionary)
        {
            if (dictionary.Contains("ModeDemodLTEBW")) return;
            dictionary.Add("ModeDemodLTEBW", new EnumParameterArray<LteBWType>("ModeDemodLTEBW", LteAdvEntireCarrierInfo.MaxComponentCarrierNumber, LteBWType.BW20));
            dictionary.Add("ModeDemodLTEMirrorSpectrumArray", new EnumParameterArray<LteAdvEvmCommon.SpectrumOrderType>("ModeDemodLTEMirrorSpectrumArray",
                LteAdvEntireCarrierInfo.MaxComponentCarrierNumber, LteAdvEvmCommon.SpectrumOrderType.Normal));
        }
    }

    public class LteAdvChannelInfoParameterArg
    {
        public double Default { get; set; }
        public double Max { get; set; }
        public double Min { get; set; }
    }

    public class LteAdvChannelInfoParameterArrayArg
    {
        public double DefaultBs { get; set; }
        public double DefaultMs { get; set; }
        public double Max { get; set; }
        public double Min { get; set; }
    }

    public class LteAdvChannelInfoParameterAgrs
    {
        public LteAdvChannelInfoParameterArrayArg AcpNoiseBw { get; set; }
        public LteAdvChannelInfoParameterArrayArg SemIntegBw { get; set; }
        public LteAdvChannelInfoParameterArg ChpIntegBw { get; set; }
    }

    /// <summary>Creates one carrier's power measurement parameters, with their SCPI under the given carrier header.</summary>
    public class LteAdvChannelInfoParameterFactory
    {
        public LteAdvChannelInfoParameterFactory(string carrierScpi, LteAdvChannelInfoParameterAgrs args)
        {
            ChpIntegBw = new NumericParameter("CHP Integration BW", args.ChpIntegBw.Default, args.ChpIntegBw.Min, args.ChpIntegBw.Max);
            SemIntegBw = new FrequencyParameterArray("SEM Integration BW", 2, args.SemIntegBw.DefaultBs, args.SemIntegBw.Min, args.SemIntegBw.Max);
            AcpNoiseBw = new FrequencyParameterArray("ACP Noise BW", 2, args.AcpNoiseBw.DefaultBs, args.AcpNoiseBw.Min, args.AcpNoiseBw.Max);
            ScpiExtender.SetScpiCommand(ChpIntegBw, carrierScpi + ":CHPower:BANDwidth:INTegration");
            ScpiExtender.SetArrayScpiCommand(SemIntegBw, carrierScpi + ":SEMask:BANDwidth<2>:INTegration", false);
            ScpiExtender.SetArrayScpiCommand(AcpNoiseBw, carrierScpi + ":ACPower:BANDwidth<2>:NOISe", false);
        }

        public IFrequencyParameter ChpIntegBw { get; }
        public IFrequencyParameterArray SemIntegBw { get; }
        public IFrequencyParameterArray AcpNoiseBw { get; }
        public ScpiExtender ScpiExtender { get; } = new ScpiExtender();
    }

    /// <summary>The carrier power parameter commands: the carrier header's suffix selects the parameter set.</summary>
    public class LteAdvPowerParameterSetScpi
    {
        private readonly IDataDictionary _dictionary;
        private List<KeyValuePair<string, object>> _commands;

        public LteAdvPowerParameterSetScpi(IDataDictionary dictionary, LteAdvSAMManager samManager) { _dictionary = dictionary; }

        public void CreateCommandList(ScpiExtender scpiExtender) => _commands = scpiExtender.Registrations.ToList();

        public void AddScpi(ScpiTree tree)
        {
            foreach (var command in _commands)
            {
                ScpiNode leaf = tree.AddPath(command.Key);
                ScpiNode carrier = tree.FindNode(Regex.Match(command.Key, @"^.*?CCARrier").Value);
                string name = (command.Value as IParameter)?.Name ?? ((IParameterArray)command.Value).Name;
                leaf.BindParameter(() =>
                {
                    object entry = _dictionary.SafeGet<IDataDictionary>(LteAdvNameStrings.LteAdvPowerMeasParamSet[(int)carrier.NumericSuffix.Value])[name];
                    return entry as IParameter ?? ((IParameterArray)entry).Element((int)leaf.NearestSuffix().Value - 1);
                });
            }
        }
    }

    /// <summary>Presets the component carriers (count and bandwidths) to the standard configuration chosen.</summary>
    public class LteAdvCarrierPresetConfigUtil
    {
        private readonly IDataDictionary _dictionary;

        public LteAdvCarrierPresetConfigUtil(IDataDictionary dictionary, ApplicationBase application) { _dictionary = dictionary; }

        public ScpiTree TreeForSCPI { get; set; }

        private IEnumParameter PresetParameter => _dictionary.SafeGet<IEnumParameter>("ModeLTEPresetToStandardState");

        public void InitializeCarrierConfigPresetEvents() => PresetParameter.ValueChanged += OnPresetToStandard;
        public void DisposeCarrierConfigPresetEvents() => PresetParameter.ValueChanged -= OnPresetToStandard;

        public void AddCCConfigPresetETC2Scpi() => TreeForSCPI.AddPath("[:SENSe]:CCARrier:CONFig:PRESet").BindParameter(() => PresetParameter);

        private void OnPresetToStandard(object sender, EventArgs e)
        {
            string standard = PresetParameter.Value.ToString();
            List<string> bandwidths = standard == LteStandards.Cat_m1.ToString()
                ? new List<string> { "1_4" }
                : Regex.Matches(standard, @"(\d+)MHz").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            _dictionary.SafeGet<IIntParameter>(NameStringMultiCarrier.NumComponentCarriers).Value = bandwidths.Count;
            IEnumParameterArray demodBw = _dictionary.SafeGet<IEnumParameterArray>("ModeDemodLTEBW");
            for (int i = 0; i < bandwidths.Count; i++) demodBw[i].Value = (LteBWType)Enum.Parse(typeof(LteBWType), "BW" + bandwidths[i]);
        }
    }
}
