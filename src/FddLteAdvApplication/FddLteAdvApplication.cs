/*
 * Hosts the LTE-Advanced FDD measurement application. The constructor builds parameter state.
 * Initialize then reads the instrument platform database, builds per-carrier power parameter sets,
 * applies license limits and creates the measurements allowed for the instrument's product family.
 * After that it registers shared parameters, dependency rules and event handlers, in a fixed order
 * because later steps look up objects made by earlier ones. At run time ContMeas, Preset, DoStart
 * and DoStop handle continuous mode, nested presets and amplitude corrections. AddScpi builds the
 * remote command tree, including file-recall commands held inside fixed data subfolders, and
 * RecallStateCore maps legacy or current saved state onto the parameters.
 */
using System;
using System.Collections;
using System.IO;
using Agilent.SA.Application;
using Agilent.SA.Data;
using Agilent.SA.FrameworkPresentation;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Interfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;
using Agilent.SA.LteAdv;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.Acpr;
using Agilent.SA.Measurements.Ccdf;
using Agilent.SA.Measurements.ChannelPower;
using Agilent.SA.Measurements.Interfaces.MultiCarrier;
using Agilent.SA.Measurements.LteAdvCommon;
using Agilent.SA.Measurements.LteAdvCevm;
using Agilent.SA.Measurements.LteAdvEvm;
using Agilent.SA.Measurements.LtePvT;
using Agilent.SA.Measurements.MonitorSpectrum;
using Agilent.SA.Measurements.OccupiedBW;
using Agilent.SA.Measurements.Sem;
using Agilent.SA.Measurements.SpuriousEmission;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Measurements.Waveform;
using Agilent.SA.Presentation;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Agilent.SA.Utils.IO;
using Agilent.SA.Utils.LteAdv;
using Agilent.SA.Utils.vsa;
using Agilent.SA.Vsa.Utilities;
using Keysight.SA.AppCommon;
using Keysight.SA.InstConfInterfaces;
using Keysight.SA.Data;
using Keysight.Ccl.Api.UI;
using Keysight.Ccl.Api.UI.UIAdapters;
using Keysight.Ccl.Api.UI.Scpi;
using System.Collections.Generic;
using System.Windows.Forms;
using Xsa.Measurement.Core;

namespace Agilent.SA.FddLteAdv
{
    public partial class FddLteAdvApplication : Agilent.SA.Application.ApplicationBase
    {
        /// <summary>
        /// Calculation helpers whose command nodes are added first in AddScpi. m_calcClimitsFail is
        /// also handed to DataCollector during Initialize, so both fields must already be assigned
        /// when Initialize and AddScpi run.
        /// </summary>
        private Agilent.SA.Application.CalcDataCompPeak m_calcDataCompPeak;
        private Agilent.SA.Application.CalcClimitsFail m_calcClimitsFail;
        /// <summary>
        /// These constants hide the base-class constants of the same names with this application's
        /// own values. DIVS_TO_CENTER_FREQ_STEP is the value handed to the center frequency knob
        /// provider in InitializeSharedParameters.
        /// </summary>
        private new const int MAX_NUM_OF_TRACE_INDEX = 50;
        public new const double DIVS_TO_CENTER_FREQ_STEP = 1000.0;
        public new const double STEP_CENTER_FREQ_STEP = 10000.0;
        public new const double RPG_CENTER_FREQ_STEP = 1000.0;
        /// <summary>
        /// InitVsaApplicationCommon writes these counts into the data dictionary. The data register
        /// step object is built from the same NUM_DATAREGISTERS value, so the register count and
        /// the step object always agree.
        /// </summary>
        private const int NUM_MARKERS = 12;
        private const int NUM_DATAREGISTERS = 8;

        /// <summary>
        /// Per-carrier defaults in hertz, fed to CreateChannelParameterArgs. The Bs defaults are
        /// 4.515 MHz and the Ms defaults 4.5 MHz. The 5 MHz channel power integration default also
        /// becomes the center frequency step default in InitializeSharedParameters.
        /// </summary>
        private const double DefaultValueACPNoiseBwBs = 4.515e+06;
        private const double DefaultValueSEMIntegBwBs = 4.515e+06;
        private const double DefaultValueCHPIntegBw = 5e+06;

        private const double DefaultValueACPNoiseBwMs = 4.5e+06;
        private const double DefaultValueSEMIntegBwMs = 4.5e+06;

        /// <summary>
        /// Range limits in hertz for the same three bandwidths, 100 kHz to 20 MHz each. They are
        /// passed as Min and Max in CreateChannelParameterArgs, so every carrier's parameter set
        /// gets the same bounds.
        /// </summary>
        private const double MaxValueACPNoiseBw = 2e+07;
        private const double MaxValueSEMIntegBw = 2e+07;
        private const double MaxValueCHPIntegBw = 2e+07;

        private const double MinValueACPNoiseBw = 1.0e+05;
        private const double MinValueSEMIntegBw = 1.0e+05;
        private const double MinValueCHPIntegBw = 1.0e+05;

        private IMessageService _msgService;
        /// <summary>
        /// True only while Preset is running. A Preset call made from inside the base preset sees
        /// it set and returns at once instead of recursing.
        /// </summary>
        private bool _isPresetting;


        private IRelativeAmplitudeParameter m_peakToMeanRatio;
        private IEnumParameter m_optAttenMinClip;
        /// <summary>
        /// The external gain selector is driven by m_radioDevice through
        /// DeviceSelection_ValueChanged. m_radioDevice must be non-null when InitializeEvents runs,
        /// and its handler is detached again in Dispose.
        /// </summary>
        private IEnumParameter<ExtGain> m_extGainValueSelect;
        private IOnOffParameter m_noiseFloorExtension;
        private NoiseReducParamEvents m_noiseReducParamEvents;
        private IEnumParameter<RadioDevice> m_radioDevice;
        /// <summary>
        /// Looked up in Initialize after the limits-fail calculator is collected, and set back to
        /// true by OnMeasurementSwitched on every measurement switch.
        /// </summary>
        private IBooleanParameter m_calcClimitsFailResult;
        /// <summary>
        /// Center frequency offset parameter. GetPlatformInformation gives it a range symmetric
        /// around zero.
        /// </summary>
        private IFrequencyParameter m_centerFreqOffset;
        /// <summary>
        /// Carrier configuration preset helper. Its events are hooked in InitializeEvents, it adds
        /// its commands in AddScpi, and its events are released in Dispose before the reference is
        /// cleared.
        /// </summary>
        private LteAdvCarrierPresetConfigUtil m_carrierConfigPresetConfig;

        /// <summary>
        /// Data source selector. It stays enabled only while the current measurement captures IQ
        /// data; otherwise OnMeasurementSwitched forces it to Instrument.
        /// </summary>
        private IEnumParameter m_dataSource;
        /// <summary>
        /// Created in InitializePowerMeasurementParameters after all carrier parameter sets exist,
        /// and asked for its command nodes in AddScpi.
        /// </summary>
        private LteAdvPowerParameterSetScpi m_powerParameterSetScpi;

        /// <summary>
        /// Measurement instances created in Initialize. The spurious emission, CCDF, monitor
        /// spectrum and waveform fields stay null on product families where those measurements are
        /// not created, so any new code that touches them has to allow for null.
        /// </summary>
        private LteAdvChp m_chpMeasurement;
        private LteAdvObw m_obwMeasurement;
        private FddLteAdvAcpr m_acprMeasurement;
        private LteAdvSem m_semMeasurement;
        private LteAdvSpur m_spuriousEmissionMeasurement;
        private FddLteAdvPvTMeasurement m_pvtMeasurement;
        private LteAdvEvmMeasurementFdd m_evmMeasurement;
        private LteAdvCevmMeasurementFdd m_cevmMeasurement;
        private LteAdvCcdf m_ccdfMeasurement;
        private LteAdvMonitorSpectrum m_monSpecMeasurement;
        private LteAdvWaveform m_waveformMeasurement;

        /// <summary>
        /// These hide the base properties with the FDD-specific measurement types.
        /// InitializeSerializers and LoadCCSetupParams can then use the FDD serializers without
        /// casts.
        /// </summary>
        public new LteAdvCevmMeasurementFdd CevmMeasurement { get => m_cevmMeasurement; set => m_cevmMeasurement = value; }
        public new LteAdvEvmMeasurementFdd EvmMeasurement { get => m_evmMeasurement; set => m_evmMeasurement = value; }

        /// <summary>
        /// Sets the application name and the legacy name that RecallStateCore uses as keys into
        /// saved state. The components are built with a state factory manager that the using block
        /// disposes as soon as InitializeComponent returns.
        /// </summary>
        public FddLteAdvApplication()
        {
            this.ApplicationName = "LTEADVFDD";
            this.LegacyApplicationName = "LTEVSA";
            this.HelpContext = -1;
            using (StateFactoryManager sfm =
                new StateFactoryManager(this.DataDictionary, this._scpiExtender))
            {
                InitializeComponent(sfm);
            }
        }

        /// <summary>
        /// Perform application initialization that were deferred from ctor
        /// </summary>
        /// <param name="appInfo">IApplicationInfo interface</param>
        /// <param name="measName">Initial measurement</param>
        public override void Initialize(IApplicationInfo appInfo, string measName)
        {
            // The base initialization runs first, so the data dictionary and SCPI extender it
            // prepares are available to every step below.
            base.Initialize(appInfo, measName);

            // Writes a 1 GHz default center frequency into the platform database and sizes the
            // center frequency offset range. This happens before any measurement or shared
            // parameter is configured.
            GetPlatformInformation();
            AssemblySettings appSettings = new AssemblySettings();
            string portNumber = appSettings["macFactoryPort"];
            string hostAddress = appSettings["macFactoryHost"];
            string modeName = appSettings["macFactoryMode"];
            string appVersion = appSettings["ApplicationVersion"];
            // The application version setting forms the factory name passed to
            // ConstructRelationWithMac for every measurement. For example, a version of 1.0 gives
            // "FddLteAdv.1.0".
            string macFactoryName = "FddLteAdv." + appVersion;

            _msgService = InstrumentServiceProvider.GetService<IMessageService>();

            // VSA Application Init
            InitVsaApplicationCommon(DataDictionary);

            // Power Measurements
            InitializePowerMeasurementParameters();

            // Mode is assigned through the type name, so it is static state; it is set to FDD
            // before the carrier info is created with the maximum carrier count. The per-carrier
            // power parameter sets built just above use the same maximum.
            LteAdvEntireCarrierInfo.Mode = LteAdvEntireCarrierInfo.LteAdvMode.Fdd;
            LteAdvEntireCarrierInfo.CreateLteAdvEntireCarrierInfo(this, LteAdvEntireCarrierInfo.MaxComponentCarrierNumber);

            // The adapter is registered under the key VsaMeasurementSuper defines, before any
            // measurement is constructed below.
            ICommonParametersAdapter adapter = new LteAdvParametersAdapter(this.DataDictionary);
            this.DataDictionary.Add(VsaMeasurementSuper.COMMON_PARAMETERS_ADAPTER_REF, adapter);

            // License checks run before any measurement exists and may cap the carrier count or
            // disable bandwidths and presets.
            InitializeParametersBasedOnLicenses();

            // Hide cevm result parameters for UL coded BER and UL uncoded BER when aren't installed (was previously done in the plugin)
            DataDictionary.SafeGet<IBooleanParameter>(NameStringApp.CevmUlUncodedBerEnable).Value = LteAdvUtils.CheckEnhancedLicense(FddLteAdvType.BerMeasurement);
            // Each BER result enable is written straight from its license check, so it is true
            // only when the matching enhanced license is present.
            DataDictionary.SafeGet<IBooleanParameter>(NameStringApp.CevmUlCodedBerEnable).Value = LteAdvUtils.CheckEnhancedLicense(FddLteAdvType.CodBerMeasurement);

            //Carrier Config Preset params
            m_carrierConfigPresetConfig = new LteAdvCarrierPresetConfigUtil(this.DataDictionary, this);

            //Instantiate Measurements
            m_chpMeasurement = new LteAdvChp(this, CreateMeasConfig(), MeasMode.FddLteAdv);
            // Each swept measurement follows the same steps. It is built with a fresh
            // configuration and linked to the factory named above. Its sweep handler is then set
            // up with the FFT permission from SweepAllowFft, and it is registered with
            // AddMeasurement.
            m_chpMeasurement.ConstructRelationWithMac(macFactoryName);
            m_chpMeasurement.SetupHandler(SweepAllowFft, true, 0, false, OnOffAuto.Auto);
            AddMeasurement(m_chpMeasurement);

            m_obwMeasurement = new LteAdvObw(this, CreateMeasConfig(), MeasMode.FddLteAdv);
            m_obwMeasurement.ConstructRelationWithMac(macFactoryName);
            m_obwMeasurement.SetupHandler(SweepAllowFft, true, 0, false, OnOffAuto.Auto);
            AddMeasurement(m_obwMeasurement);

            m_acprMeasurement = new FddLteAdvAcpr(this, CreateMeasConfig(), MeasMode.FddLteAdv);
            m_acprMeasurement.ConstructRelationWithMac(macFactoryName);
            m_acprMeasurement.SetupHandler(SweepAllowFft, true, 0, false, OnOffAuto.Auto);
            AddMeasurement(m_acprMeasurement);

            m_semMeasurement = new LteAdvSem(this, CreateMeasConfig(), MeasMode.FddLteAdv);
            m_semMeasurement.ConstructRelationWithMac(macFactoryName);
            m_semMeasurement.SetupHandler(SweepAllowFft, true, 0, false, OnOffAuto.Auto);
            AddMeasurement(m_semMeasurement);

            //Remove SpuriousEmission devices that fail for M8196, because Product Dependency
            //does not currently work well for measurements
            if (!ProductNames.ProductFamilyHasAttribute(LicenseUtil.InstrumentProductFamily, XFamilyMarket.OnePort))
            {
                // Created only when the product family lacks the OnePort attribute; otherwise the
                // field remains null.
                m_spuriousEmissionMeasurement = new LteAdvSpur(this, CreateMeasConfig(), MeasMode.FddLteAdv);
                m_spuriousEmissionMeasurement.ConstructRelationWithMac(macFactoryName);
                m_spuriousEmissionMeasurement.SetupHandler(SweepAllowFft, true, 0, false, OnOffAuto.Auto);
                AddMeasurement(m_spuriousEmissionMeasurement);
            }

            // PvT, EVM and CEVM skip SetupHandler. EVM and CEVM get the IQ configuration, which
            // adds baseband IQ support to the base one.
            m_pvtMeasurement = new FddLteAdvPvTMeasurement(this, CreateMeasConfig());
            m_pvtMeasurement.ConstructRelationWithMac(macFactoryName);
            AddMeasurement(m_pvtMeasurement);

            m_evmMeasurement = new LteAdvEvmMeasurementFdd(NameStringApp.ModulationAnalysis, this, CreateIqMeasConfig());
            m_evmMeasurement.ConstructRelationWithMac(macFactoryName);
            AddMeasurement(m_evmMeasurement);

            m_cevmMeasurement = new LteAdvCevmMeasurementFdd(this, CreateIqMeasConfig());
            m_cevmMeasurement.ConstructRelationWithMac(macFactoryName);
            AddMeasurement(m_cevmMeasurement);

            bool isVsaRadio, isInternalVsaUseOnly;
            // The radio restriction outputs matter only for the TwoPort and Vxt89621 families.
            // There, CCDF is created when the VSA radio is present and not limited to internal
            // use; monitor spectrum and waveform are never created.
            bool vsaRadioRestriction = LicenseUtil.IsRadioDeviceRestricted(out isVsaRadio, out isInternalVsaUseOnly);
            if ((LicenseUtil.InstrumentProductFamily != ProductFamilyEnum.TwoPort) && (LicenseUtil.InstrumentProductFamily != ProductFamilyEnum.Vxt89621))
            {
                // Every other family gets CCDF, monitor spectrum and waveform. CCDF uses the
                // configuration that also adds auxiliary wideband support.
                m_ccdfMeasurement = new LteAdvCcdf(this, CreateCcdfMeasConfig(), MeasMode.FddLteAdv);
                m_ccdfMeasurement.ConstructRelationWithMac(macFactoryName);
                AddMeasurement(m_ccdfMeasurement);

                m_monSpecMeasurement = new LteAdvMonitorSpectrum(this, CreateMeasConfig());
                m_monSpecMeasurement.ConstructRelationWithMac(macFactoryName);
                AddMeasurement(m_monSpecMeasurement);

                m_waveformMeasurement = new LteAdvWaveform(this, CreateWaveformMeasConfig());
                m_waveformMeasurement.ConstructRelationWithMac(macFactoryName);
                AddMeasurement(m_waveformMeasurement);
            }
            else if (isVsaRadio && (!isInternalVsaUseOnly))
            {
                if ((LicenseUtil.InstrumentProductFamily == ProductFamilyEnum.TwoPort) || (LicenseUtil.InstrumentProductFamily == ProductFamilyEnum.Vxt89621))
                {
                    m_ccdfMeasurement = new LteAdvCcdf(this, CreateCcdfMeasConfig(), MeasMode.FddLteAdv);
                    m_ccdfMeasurement.ConstructRelationWithMac(macFactoryName);
                    AddMeasurement(m_ccdfMeasurement);
                }
            }

            // The fallback measurement passed with measName is monitor spectrum where it was
            // created, and channel power on the TwoPort and Vxt89621 families, where monitor
            // spectrum is never built.
            if ((LicenseUtil.InstrumentProductFamily != ProductFamilyEnum.TwoPort) && (LicenseUtil.InstrumentProductFamily != ProductFamilyEnum.Vxt89621))
            {
                SetDefaultOrSelectedMeasurement(m_monSpecMeasurement, measName);
            }
            else
            {
                SetDefaultOrSelectedMeasurement(m_chpMeasurement, measName);
            }

            // The serializers read the EVM and CEVM measurements through their properties, so this
            // must follow their creation.
            InitializeSerializers();

            // Parameter sharing reads the names of four measurements for the center frequency
            // entry, so it must follow their creation. Shared-parameter setup then adjusts
            // parameters that sharing configured, and the RF burst level reads the PvT
            // measurement's dictionary.
            InitializeParameterSharing();
            InitializeSharedParameters();
            InitializeRFBurstTriggerLevel();

            // The RF bandwidth center frequency is copied from the carrier info, and its
            // save/recall type is then switched off.
            DataDictionary.SafeGet<IFrequencyParameter>(NameStringApp.LteAdvRFBWCenterFrequency).Value
                = LteAdvEntireCarrierInfo.RFBWCenterFrequency;
            DataDictionary.SafeGet<IFrequencyParameter>(NameStringApp.LteAdvRFBWCenterFrequency).SaveRecallType = SaveRecall.Off;

            // Collects the limits-fail calculator into this application's dictionary, after which
            // its result parameter can be found by name. The as-cast leaves the field null if that
            // entry is not a boolean parameter.
            DataCollector.Collect(m_calcClimitsFail, this, false, ScpiExtender);
            m_calcClimitsFailResult = DataDictionary[NameStringApp.CalcClimitsFail] as IBooleanParameter;

            MeasurementSwappedEvent += OnMeasurementSwitched;

            // Dependency setup comes last. DependencyResolver.Init is called only after every rule
            // has been added, and InitializeEvents hooks handlers once all the parameters and
            // helpers they touch exist.
            FixedCfStepHelper.ConfigDepInfo(this);
            InitializeAppParamDepInfo();
            DependencyResolver.Init();
            InitializeEvents();
        }

        /// <summary>
        /// FFT sweeps are allowed exactly when the platform database says the LO cannot sweep. For
        /// example, LOCanSweep false gives true. The entry must exist and hold a bool for the
        /// unboxing cast to succeed.
        /// </summary>
        private bool SweepAllowFft
        {
            get
            {
                var platformDatabase = DataDictionary.SafeGet<Hashtable>(VsaMeasurementSuper.NAME_PLATFORM_DATABASE);
                bool loCanSweep = (bool)platformDatabase["LOCanSweep"];
                if (!loCanSweep)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Waveform uses its own configuration type; like the others it only turns on amplitude
        /// correction support.
        /// </summary>
        private static WaveformMeasConfig CreateWaveformMeasConfig()
        {
            var measConfig = new WaveformMeasConfig();
            measConfig.SupportAmpcor = true;
            return measConfig;
        }

        /// <summary>
        /// Every configuration chain starts here with amplitude correction support. Each call
        /// returns a new object, so no two measurements are handed the same configuration instance.
        /// </summary>
        private static MeasConfig CreateMeasConfig()
        {
            var measConfig = new MeasConfig();
            measConfig.SupportAmpcor = true;
            return measConfig;
        }

        /// <summary>
        /// Adds baseband IQ support on top of the base configuration; used for EVM and CEVM.
        /// </summary>
        private static MeasConfig CreateIqMeasConfig()
        {
            var measConfig = CreateMeasConfig();
            measConfig.SupportBBIQ = true;
            return measConfig;
        }

        /// <summary>
        /// Adds auxiliary wideband support on top of the IQ configuration; only the CCDF
        /// measurement uses it.
        /// </summary>
        private static MeasConfig CreateCcdfMeasConfig()
        {
            var measConfig = CreateIqMeasConfig();
            measConfig.SupportAuxWB = true;
            return measConfig;
        }

        /// <summary>
        /// Perform continuous measurements
        /// </summary>
        public override void ContMeas()
        {
            // With a single attenuator the base behavior applies unchanged. Otherwise the
            // measurement is resumed, and continuous mode is set according to the measurement: PvT
            // in the non-WPF presentation asks before leaving single mode, and any other
            // measurement switches to continuous at once.
            bool singleAttenuator;
            var platformDatabase = DataDictionary.SafeGet<System.Collections.Hashtable>(VsaMeasurementSuper.NAME_PLATFORM_DATABASE);
            singleAttenuator = (bool)platformDatabase[VsaMeasurementSuper.PDB_SINGLE_ATTENUATOR];
            if (singleAttenuator)
            {
                base.ContMeas();
                return;
            }

            // Resumed before ContinuousMode is touched, so the dialog result below only decides
            // the mode.
            CurrentMeasurement.Resume();

            if (CurrentMeasurement is FddLteAdvPvTMeasurement)
            {
                if (!MeasurementBase.IsWpfPresentation())
                {
                    // Only a switch from single mode prompts. OK sets continuous mode, while
                    // Cancel or Escape writes false so single mode stays in effect.
                    if (!ContinuousMode.Value)
                    {
                        if (DialogResult.OK == MessageBox.Show("Warning!\n\n For optimal dynamic range, the Mechanical Attenuator must change during the measurement cycle.\n This is not allowed in Continuous Mode.\n\n In order to get optimal dynamic range, Please use Single Mode.\n\n Do you still want to go to Continuous mode?\n\n Press OK to enter into Continuous Mode or Cancel(Esc) to stay in Single Mode.\n\n",
                                                         "Continuous Mode is NOT recommended",
                                                         MessageBoxButtons.OKCancel,
                                                         MessageBoxIcon.Exclamation))
                        {
                            ContinuousMode.Value = true;
                            return;
                        }
                        else
                        {
                            ContinuousMode.Value = false;
                            return;
                        }
                    }
                    else
                    {
                        // Already continuous: the value is written again without a prompt.
                        ContinuousMode.Value = true;
                        return;
                    }
                }
            }
            else
            {
                ContinuousMode.Value = true;
            }
        }

        /// <inheritdoc />
        public override void Preset(bool ieee)
        {
            // A nested call while a preset is in progress returns immediately. The finally block
            // clears the flag even when the base preset throws, so one failed preset does not
            // block later ones.
            if (_isPresetting)
            {
                return;
            }

            try
            {
                _isPresetting = true;
                base.Preset(ieee);
            }
            finally
            {
                _isPresetting = false;
            }
        }

        /// <summary>
        /// Get Platform Database for retrieving absolute amplitude min/max and HW instr options.
        /// </summary>
        private void GetPlatformInformation()
        {
            Hashtable platformDatabase = DataDictionary.SafeGet<Hashtable>(VsaMeasurementSuper.NAME_PLATFORM_DATABASE);

            // Overwrites the platform default center frequency with 1 GHz before any other setup
            // reads the database.
            platformDatabase[VsaMeasurementSuper.PDB_CF_DEFAULT] = 1.0e9;
            // The unboxing casts require both frequency entries to be stored as doubles.
            double freqMin = (double)platformDatabase[VsaMeasurementSuper.PDB_FREQ_MIN];
            double freqMax = (double)platformDatabase[VsaMeasurementSuper.PDB_FREQ_MAX];
            m_centerFreqOffset = DataDictionary.SafeGet<IFrequencyParameter>(NameStringMeas.CenFreqOffset);

            // The max value for these params is the max value for Center frequency (which can be got from Platform Database) minus the min Center Freq
            m_centerFreqOffset.MaxValue = freqMax - freqMin;
            // The range is symmetric. For example, a database span of 10 MHz to 26.5 GHz gives an
            // offset range of -26.49 GHz to +26.49 GHz.
            m_centerFreqOffset.MinValue = -m_centerFreqOffset.MaxValue;

            ILogicalLicenseHandler lh = LicenseHandlerHelper.GetLicenseHandler();
            ILogicalLicenseInfo oSkelLic = lh.GetLicenseInfo("Skeleton Application");
        }

        /// <summary>
        /// Called last in Initialize. Both hooks are undone in Dispose, so any handler added here
        /// needs a matching removal there.
        /// </summary>
        private void InitializeEvents()
        {
            m_radioDevice.ValueChanged += DeviceSelection_ValueChanged;
            m_carrierConfigPresetConfig.InitializeCarrierConfigPresetEvents();
        }

        /// <summary>
        /// Stores the marker, trace and data register counts, plus a step object built from the
        /// register count, before any measurement is constructed.
        /// </summary>
        private void InitVsaApplicationCommon(IDataDictionary dict)
        {
            dict[NameStringMarker.NumMarkers] = NUM_MARKERS;
            dict[NameStringTrace.NumTraces] = VsaMeasurementSuper.MAX_NUM_TRACE_COUNT;
            dict[NameStringApp.NumDataRegisters] = NUM_DATAREGISTERS;
            dict[NameStringApp.StepDataRegisters] = new DataRegistersStep(NUM_DATAREGISTERS);
        }

        /// <summary>
        /// Keeps the external gain choice in step with the radio device: Preamp selects Bts and
        /// every other device selects Ms. The ExtGainEnum parameter is written the same value only
        /// when the lookup returns non-null.
        /// </summary>
        private void DeviceSelection_ValueChanged(object sender, EventArgs e)
        {
            IEnumParameter extGainEnum = DataDictionary.SafeGet<IEnumParameter>("ExtGainEnum");
            if (m_radioDevice.Value == RadioDevice.Preamp)
            {
                m_extGainValueSelect.Value = ExtGain.Bts;
                if (extGainEnum != null)
                {
                    extGainEnum.Value = ExtGain.Bts;
                }
            }
            else
            {
                m_extGainValueSelect.Value = ExtGain.Ms;
                if (extGainEnum != null)
                {
                    extGainEnum.Value = ExtGain.Ms;
                }
            }
        }

        /// <summary>
        /// Fills the sharing table, which maps each parameter name to a SCPI command string and
        /// flags, then hands it to StateSharing.Configure at the end. Every entry must therefore be
        /// added before that call. Table keys must be unique, so the same name cannot be added
        /// twice.
        /// </summary>
        private void InitializeParameterSharing()
        {
            _sharingTable.Add(NameStringMeas.MirrorSpectrum, new SharingInfo("[:SENSe]:SPECtrum", null, true, true, null)); // must specify no subordinates (null list))
            // Center frequency is the only entry added directly here with a list of measurement
            // names. That list comes from the ACP, channel power, occupied bandwidth and SEM
            // objects, so those four must exist before this method runs.
            _sharingTable.Add(NameStringMeas.CenterFrequency, new SharingInfo(ScpiStrings.SensFreqCent, new List<string>{m_acprMeasurement.Name, m_chpMeasurement.Name,
                m_obwMeasurement.Name, m_semMeasurement.Name}, true, true, null));
            _sharingTable.Add(NameStringMeas.CenterFrequencyStep, new SharingInfo(ScpiStrings.SensFreqCentStep, null, true, true, null));
            _sharingTable.Add("Center Frequency Step State", new SharingInfo(ScpiStrings.SensFreqCentStepAuto, null, true, true, null));
            _sharingTable.Add(NameStringApp.CarrierRefFrequency, new SharingInfo("[:SENSe]:CCARrier<>:REFerence", null, true, true, null));
            // Unlike its neighbors, the RF bandwidth center entry passes false as its fourth flag.
            _sharingTable.Add(NameStringApp.LteAdvRFBWCenterFrequency, new SharingInfo("[:SENSe]:CCARrier<>:RFBWidth:CENTer", null, true, false, null));
            _sharingTable.Add(NameStringRfBurstTrigger.ExtLevel, new SharingInfo(ScpiStrings.TrigSeqExtLev, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.ExtSlope, new SharingInfo(ScpiStrings.TrigSeqExtSlop, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.ExtDelay, new SharingInfo(ScpiStrings.TrigSeqExtDel, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.ExtDelayState, new SharingInfo(ScpiStrings.TrigSeqExtDelStat, null, true, true, null));
            _sharingTable.Add(NameStringMeas.ExternalTriggerZeroSpanDelayComp, new SharingInfo(ScpiStrings.TrigSeqExtDelComp, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.IFPowerLevel, new SharingInfo(ScpiStrings.TrigSeqVidLev, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.IFPowerSlope, new SharingInfo(ScpiStrings.TrigSeqVidSlop, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.IFPowerDelay, new SharingInfo(ScpiStrings.TrigSeqVidDel, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.IFPowerDelayState, new SharingInfo(ScpiStrings.TrigSeqVidDelStat, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.LineSlope, new SharingInfo(ScpiStrings.TrigSeqLineSlop, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.LineDelay, new SharingInfo(ScpiStrings.TrigSeqLineDel, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.LineDelayState, new SharingInfo(ScpiStrings.TrigSeqLineDelStat, null, true, true, null));
            // RFBurst Trigger Level Abs will only be used in further measurement
            _sharingTable.Add(NameStringRfBurstTrigger.Level, new SharingInfo(ScpiStrings.TrigSeqRfbLevAbs, null, true, true, null));
            // The level type and relative level go to their own SCPI nodes, next to the absolute
            // level entry above.
            _sharingTable.Add(NameStringRfBurstTrigger.LevelType, new SharingInfo(ScpiStrings.TrigSeqRfbLevType, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.LevelRel, new SharingInfo(ScpiStrings.TrigSeqRfbLevRel, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.Slope, new SharingInfo(ScpiStrings.TrigSeqRfbSlop, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.Delay, new SharingInfo(ScpiStrings.TrigSeqRfbDel, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.DelayState, new SharingInfo(ScpiStrings.TrigSeqRfbDelStat, null, true, true, null));
            _sharingTable.Add(NameStringMeas.RFBurstTriggerZeroSpanDelayComp, new SharingInfo(ScpiStrings.TrigSeqRfbDelComp, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.FrequencySelectivity, new SharingInfo(ScpiStrings.TrigSeqRfbFselStat, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.Bandwidth, new SharingInfo(ScpiStrings.TrigSeqRfbPath, null, true, true, null));
            _sharingTable.Add(NameStringRfBurstTrigger.BandwidthAuto, new SharingInfo(ScpiStrings.TrigSeqRfbPathAuto, null, true, true, null));
            _sharingTable.Add(NameStringPeriodicTimer.Period, new SharingInfo(ScpiStrings.TrigSeqFramPer, null, true, true, null));
            // The Rui offset uses the shorter SharingInfo constructor, with flags false and true,
            // instead of the five-argument form used everywhere else.
            _sharingTable.Add(NameStringPeriodicTimer.OffsetRui, new SharingInfo(ScpiStrings.TrigSeqFramAdj, false, true));
            _sharingTable.Add(NameStringPeriodicTimer.OffsetMui, new SharingInfo(ScpiStrings.TrigSeqFramOffs, null, true, true, null));
            _sharingTable.Add(NameStringPeriodicTimer.ResetOffsetDisplay, new SharingInfo(ScpiStrings.TrigSeqFramOffsDispRes, null, true, true, null));
            _sharingTable.Add(NameStringPeriodicTimer.PeriodicTimerTriggerSyncSource, new SharingInfo(ScpiStrings.TrigSeqFramSync, null, true, true, null));
            _sharingTable.Add(NameStringPeriodicTimer.gateFrameSyncHoldoff, new SharingInfo(ScpiStrings.TrigSeqFramSyncHold, null, true, true, null));
            _sharingTable.Add(NameStringPeriodicTimer.gateFrameSyncHoldoffState, new SharingInfo(ScpiStrings.TrigSeqFramSyncHoldStat, null, true, true, null));
            _sharingTable.Add(NameStringPeriodicTimer.PeriodicTimerTriggerDelay, new SharingInfo(ScpiStrings.TrigSeqFramDel, null, true, true, null));
            _sharingTable.Add(NameStringPeriodicTimer.PeriodicTimerTriggerDelayState, new SharingInfo(ScpiStrings.TrigSeqFramDelStat, null, true, true, null));
            _sharingTable.Add(NameStringMeas.PeriodicTimerFrameTriggerBandwidth, new SharingInfo(ScpiStrings.TrigSeqFramPath, null, true, true, null));
            _sharingTable.Add(NameStringMeas.PeriodicTimerFrameTriggerBandwidthAuto, new SharingInfo(ScpiStrings.TrigSeqFramPathAuto, null, true, true, null));

            _sharingTable.Add(NameStringMeas.ProtocolEventDelay, new SharingInfo(ScpiStrings.TrigSeqProtEvtDel, null, true, true, null));
            _sharingTable.Add(NameStringMeas.ProtocolEventDelayState, new SharingInfo(ScpiStrings.TrigSeqProtEvtDelStat, null, true, true, null));
            _sharingTable.Add(NameStringMeas.ProtocolChanDetectionEventDelay, new SharingInfo(ScpiStrings.TrigSeqProtChDetDel, null, true, true, null));
            _sharingTable.Add(NameStringMeas.ProtocolChanDetectionEventDelayState, new SharingInfo(ScpiStrings.TrigSeqProtChDetDelStat, null, true, true, null));
            _sharingTable.Add(NameStringMeas.ProtocolFrameAlignedEventDelay, new SharingInfo(ScpiStrings.TrigSeqProtFrameDel, null, true, true, null));
            _sharingTable.Add(NameStringMeas.ProtocolFrameAlignedEventDelayState, new SharingInfo(ScpiStrings.TrigSeqProtFrameDelStat, null, true, true, null));
            _sharingTable.Add(NameStringAutomaticTrigger.Trigger, new SharingInfo(ScpiStrings.TrigSeqAtrTime, null, true, true, null));
            _sharingTable.Add(NameStringAutomaticTrigger.TimeState, new SharingInfo(ScpiStrings.TrigSeqAtrStat, null, true, true, null));
            _sharingTable.Add(NameStringMeas.TriggerHoldoff, new SharingInfo(ScpiStrings.TrigSeqHold, null, true, true, null));
            _sharingTable.Add(NameStringMeas.TriggerHoldoffState, new SharingInfo(ScpiStrings.TrigSeqHoldStat, null, true, true, null));
            _sharingTable.Add(NameStringMeas.TriggerHoldoffType, new SharingInfo(ScpiStrings.TrigSeqHoldType, null, true, true, null));

            // Helper classes append the backplane, internal and stepped-bucket trigger entries to
            // the same table, so they must not repeat any key already added here.
            BackplaneTriggerParamSharing.AddSharingInfo(this._sharingTable);
            InternalTriggerParamSharing.AddSharingInfo(this._sharingTable);
            SteppedBucketsParamSharing.AddSharingInfo(this._sharingTable);


            // Attenuator, preamp, preselector and mixer offset entries get an empty SCPI string
            // when IoUtils reports the hardware feature unavailable, but the entry is still added
            // to the table.
            _sharingTable.Add(NameStringPowerRf.AtteunationMech, new SharingInfo(IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfAtt : string.Empty, null, true, true, null));
            _sharingTable.Add(NameStringPowerRf.AtteunationMechAuto, new SharingInfo(IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfAttAuto : string.Empty, null, true, true, null));
            _sharingTable.Add(NameStringPowerRf.AtteunationEle, new SharingInfo(IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfEatt : string.Empty, null, true, true, null));
            _sharingTable.Add(NameStringPowerRf.AtteunationEleState, new SharingInfo(IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfEattStat : string.Empty, null, true, true, null));
            _sharingTable.Add(NameStringPowerRf.OptAtten, new SharingInfo(ScpiStrings.SensPowRfRangOptAtt, null, true, true, null));
            _sharingTable.Add(NameStringPowerRf.RfInputRangingAuto, new SharingInfo(IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfRangAuto : string.Empty, null, true, true, null));
            _sharingTable.Add(NameStringPowerRf.AtteunationMechStepSize, new SharingInfo(IoUtils.AttenIsAvailable ? ScpiStrings.SensPowRfAttStep : string.Empty, null, true, true, null));
            _sharingTable.Add(NameStringPowerRf.MaxMixerLevel, new SharingInfo(ScpiStrings.SensPowRfMixRangUpp, null, true, true, null));
            _sharingTable.Add(NameStringPowerRf.InternalPreampOnOff, new SharingInfo(IoUtils.InternalPreampAvailable ? ScpiStrings.SensPowRfGainStat : string.Empty, null, true, true, null));
            _sharingTable.Add(NameStringPowerRf.InternalPreampBand, new SharingInfo(IoUtils.InternalPreampAvailable ? ScpiStrings.SensPowRfGainBand : string.Empty, null, true, true, null));
            _sharingTable.Add(NameStringPowerRf.PreSelectorAdjust, new SharingInfo(IoUtils.PreselScpiAvailable ? ScpiStrings.SensPowRfPadj : string.Empty, null, true, true, null));
            _sharingTable.Add(NameStringPowerRf.SignalFrontEndGain, new SharingInfo(ScpiStrings.ServPowFeGain, null, true, true, null));
            _sharingTable.Add(NameStringPowerRf.SignalFrontEndGainMode, new SharingInfo(ScpiStrings.ServPowFeGainMode, null, true, true, null));

            _sharingTable.Add(NameStringScpiCommands.RangeInDbm, new SharingInfo(ScpiStrings.SensPowRfRange, null, true, true, null));
            _sharingTable.Add(NameStringPowerRf.MixerLevelOffset,
                new SharingInfo(IoUtils.RFInputPowerRangingAvailable ? ScpiStrings.SensPowRfRangeMixOffset : string.Empty, null, true, true, null));

            // Gate state entries come from GateParamFactory, which is passed true.
            GateParamFactory.AddStateSharing(_sharingTable, true);

            _sharingTable.Add(NameStringBBIQSignalInput.RangeAuto, new SharingInfo(ScpiStrings.SensVoltIqRangAuto, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.Mirror, new SharingInfo(ScpiStrings.SensVoltIqMirr, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.IRange, new SharingInfo(ScpiStrings.SensVoltIqIRangLev, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.QRange, new SharingInfo(ScpiStrings.SensVoltIqQRangLev, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.IQMagTriggerLevel, new SharingInfo(ScpiStrings.TrigSeqIqmLev, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.IQMagTriggerSlope, new SharingInfo(ScpiStrings.TrigSeqIqmSlop, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.IQMagTriggerDelay, new SharingInfo(ScpiStrings.TrigSeqIqmDel, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.IQMagTriggerDelayState, new SharingInfo(ScpiStrings.TrigSeqIqmDelStat, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.ITriggerLevel, new SharingInfo(ScpiStrings.TrigSeqIdemLev, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.ITriggerSlope, new SharingInfo(ScpiStrings.TrigSeqIdemSlop, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.ITriggerDelay, new SharingInfo(ScpiStrings.TrigSeqIdemDel, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.ITriggerDelayState, new SharingInfo(ScpiStrings.TrigSeqIdemDelStat, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.QTriggerLevel, new SharingInfo(ScpiStrings.TrigSeqQdemLev, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.QTriggerSlope, new SharingInfo(ScpiStrings.TrigSeqQdemSlop, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.QTriggerDelay, new SharingInfo(ScpiStrings.TrigSeqQdemDel, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.QTriggerDelayState, new SharingInfo(ScpiStrings.TrigSeqQdemDelStat, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.IInputTriggerLevel, new SharingInfo(ScpiStrings.TrigSeqIinpLev, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.IInputTriggerSlope, new SharingInfo(ScpiStrings.TrigSeqIinpSlop, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.IInputTriggerDelay, new SharingInfo(ScpiStrings.TrigSeqIinpDel, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.IInputTriggerDelayState, new SharingInfo(ScpiStrings.TrigSeqIinpDelStat, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.QInputTriggerLevel, new SharingInfo(ScpiStrings.TrigSeqQinpLev, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.QInputTriggerSlope, new SharingInfo(ScpiStrings.TrigSeqQinpSlop, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.QInputTriggerDelay, new SharingInfo(ScpiStrings.TrigSeqQinpDel, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.QInputTriggerDelayState, new SharingInfo(ScpiStrings.TrigSeqQinpDelStat, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.AuxIQMagTriggerLevel, new SharingInfo(ScpiStrings.TrigSeqAiqmLev, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.AuxIQMagTriggerSlope, new SharingInfo(ScpiStrings.TrigSeqAiqmSlop, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.AuxIQMagTriggerDelay, new SharingInfo(ScpiStrings.TrigSeqAiqmDel, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.AuxIQMagTriggerDelayState, new SharingInfo(ScpiStrings.TrigSeqAiqmDelStat, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.AuxIQMagTriggerCF, new SharingInfo(ScpiStrings.TrigSeqAiqmCent, null, true, true, null));
            _sharingTable.Add(NameStringBBIQSignalInput.AuxIQMagTriggerBW, new SharingInfo(ScpiStrings.TrigSeqAiqmBand, null, true, true, null));

            _sharingTable.Add(NameStringMS26806Mmw.MmwPathControl, new SharingInfo(IoUtils.PreselScpiAvailable ? "[:SENSe]:POWer[:RF]:MW:PATH" : string.Empty, null, true, true, null));
            _sharingTable.Add(NameStringMS26806Mmw.MmwPreselectorBypass, new SharingInfo(IoUtils.PreselScpiAvailable ? "[:SENSe]:POWer[:RF]:MW:PRESelector[:STATe]" : string.Empty, null, true, true, null));

            // The selected row number is shared with a null SCPI string, so it has no command node
            // of its own.
            _sharingTable.Add(SAMParameterNameString.SelectedRowNum, new SharingInfo(null, null, true, true, null));

            StateSharing.Configure(this, _sharingTable);
        }

        /// <summary>
        /// Runs after sharing is configured. It adjusts the electrical attenuation state, the
        /// center frequency and its step, and the mechanical attenuator's step, knob and entry
        /// quantization.
        /// </summary>
        private void InitializeSharedParameters()
        {
            Hashtable platformDatabase = DataDictionary.SafeGet<Hashtable>(NameStringApp.PlatformDatabase);

            var electricalAttenState = DataDictionary.SafeGet<IBooleanParameter>("Electrical Atten State");
            // Re-entrant calls are allowed on this parameter and on the pre-adjust attenuation
            // below.
            electricalAttenState.AllowReentrantCalls = true;
            electricalAttenState.DefaultValue = true; // Reset default value since shared E atten will reset it to false
            electricalAttenState.Value = true;

            DataDictionary.SafeGet<IEnumParameter>(NameStringApp.PreAdjustAtten).AllowReentrantCalls = true;
            IFrequencyParameter freqCenterParam = DataDictionary.SafeGet<IFrequencyParameter>(NameStringMeas.CenterFrequency);
            // Step and knob behavior for center frequency come from providers built on the
            // dictionary; the knob provider receives DIVS_TO_CENTER_FREQ_STEP, 1000. Accuracy and
            // format both use 11 digits.
            freqCenterParam.StepProvider = new CellCommCenterFrequencyStepProvider(this.DataDictionary);
            freqCenterParam.RpgProvider = new CellCommCenterFrequencyRpgProvider(this.DataDictionary, DIVS_TO_CENTER_FREQ_STEP);
            freqCenterParam.Accuracy = Keysight.Ccl.Api.UI.AccuracyFactory.Complex(11, 0);
            freqCenterParam.FormatString = "{0:A11}Hz";
            // The limits are offset from the platform database bounds, with 5 as the argument. The
            // 1 GHz default is then snapped to a valid RF center frequency and applied as both
            // default and value for the high band input.
            FreqAdjUtilities.OffsetMaxValueFromDbMax(freqCenterParam, platformDatabase, 5);
            FreqAdjUtilities.OffsetMinValueFromDbMin(freqCenterParam, platformDatabase, 5);
            double dcf = FreqAdjUtilities.SnapToValidRFCenterFreq(1.0e9, platformDatabase);
            FreqAdjUtilities.InitializeDefaultAndValue(freqCenterParam, dcf, SignalInput.HighBand);

            IFrequencyParameter centerFreqStep = DataDictionary.SafeGet<IFrequencyParameter>(NameStringMeas.CenterFrequencyStep);
            // The step range mirrors the center frequency maximum on both sides, so the range
            // tracks the limits set just above. The default and current step are the 5 MHz channel
            // power integration default.
            centerFreqStep.MinValue = -freqCenterParam.MaxValue;
            centerFreqStep.MaxValue = freqCenterParam.MaxValue;
            centerFreqStep.Value = centerFreqStep.DefaultValue = DefaultValueCHPIntegBw;
            centerFreqStep.FormatString = "{0:A11}Hz";
            centerFreqStep.Accuracy = Keysight.Ccl.Api.UI.AccuracyFactory.Complex(11, 0);
            centerFreqStep.StepProvider = new CFStepStepProvider(this.DataDictionary);
            centerFreqStep.RpgProvider = new CellCommCFStepRpgProvider(centerFreqStep);

            // The step, knob and entry-quantization providers are all built from the same
            // step-size parameter.
            IRelativeAmplitudeParameter mechAttenStepSize = this.DataDictionary.SafeGet<IRelativeAmplitudeParameter>(NameStringPowerRf.AtteunationMechStepSize);
            IRelativeAmplitudeParameter mechAttenParam = DataDictionary.SafeGet<IRelativeAmplitudeParameter>(NameStringPowerRf.AtteunationMech);
            mechAttenParam.StepProvider = new MechAttenStepProvider(mechAttenStepSize);
            mechAttenParam.RpgProvider = new MechAttenRpgProvider(mechAttenStepSize);
            mechAttenParam.EntryQuantizer = new MechAttenQuantizationProvider(mechAttenStepSize);
        }

        /// <summary>
        /// Builds one child dictionary per component carrier, parented to the application
        /// dictionary and filled by a channel-info parameter factory. Each child receives that
        /// carrier's ModeDemodLTEBW element under DemodLTEBW and is registered under its own name.
        /// InitializeAppParamDepInfo and the power parameter set commands later look the sets up by
        /// those same names.
        /// </summary>
        private void InitializePowerMeasurementParameters()
        {
            LteAdvChannelInfoParameterFactory powerParamFactory = null;
            LteAdvChannelInfoParameterAgrs chanParamArgs = CreateChannelParameterArgs();
            LteAdvSAMManager samMgr = new LteAdvSAMManager(this.DataDictionary);
            var modeDemodLTEBW = this.DataDictionary.SafeGet<IEnumParameterArray>("ModeDemodLTEBW");
            for (int i = 0; i < LteAdvEntireCarrierInfo.MaxComponentCarrierNumber; i++)
            {
                var powerParameterSet = new DataDictionary(LteAdvNameStrings.LteAdvPowerMeasParamSet[i])
                {
                    Parent = this.DataDictionary,
                };

                // A new factory for each carrier, all with the same SCPI root and the bounds from
                // CreateChannelParameterArgs. The factory left after the loop supplies the SCPI
                // extender for the command list below.
                powerParamFactory = new LteAdvChannelInfoParameterFactory("[:SENSe]:CCARrier<0,4>", chanParamArgs);
                DataCollector.Collect(powerParamFactory, powerParameterSet, false, ScpiExtender);

                // ModeDemodLTEBW must have an element for every index up to the maximum carrier
                // count minus one.
                powerParameterSet.Add("DemodLTEBW", modeDemodLTEBW[i]);

                this.DataDictionary.Add(powerParameterSet.Name, powerParameterSet);
            }

            m_powerParameterSetScpi = new LteAdvPowerParameterSetScpi(this.DataDictionary, samMgr);
            m_powerParameterSetScpi.CreateCommandList(powerParamFactory.ScpiExtender);

            // Only the first carrier's channel power and SEM integration bandwidths get these
            // extra SCPI commands. Each also gets a BWIDth alias beside the BANDwidth form.
            var powerParameterSetCarrier1 = this.DataDictionary.SafeGet<IDataDictionary>(LteAdvNameStrings.LteAdvPowerMeasParamSet[0]);

            var chpIntegBw = powerParameterSetCarrier1.SafeGet<IFrequencyParameter>("CHP Integration BW");
            var semIntegBw = powerParameterSetCarrier1.SafeGet<IFrequencyParameterArray>("SEM Integration BW");

            _scpiExtender.SetArrayScpiCommand(semIntegBw, "[:SENSe]:SEMask:BANDwidth<2>:INTegration", false);
            _scpiExtender.SetArrayScpiAlias(semIntegBw, "[:SENSe]:SEMask:BWIDth<2>:INTegration", true, true, false);

            _scpiExtender.SetScpiCommand(chpIntegBw, "[:SENSe]:CHPower:BANDwidth:INTegration");
            _scpiExtender.SetScpiAlias(chpIntegBw, "[:SENSe]:CHPower:BWIDth:INTegration", true, true);
        }

        private void InitializeRFBurstTriggerLevel()
        {
            // The default is -50 when the PvT measurement's dictionary shows an arbitrary sample
            // rate active, otherwise -40. Models whose upper-cased name starts with the tested
            // prefix always get -40. Both the main and hardware level parameters get the result as
            // default and value, each only if present in the dictionary.
            double rfBurstTriggerAbsLevel = (IFPathStateHelpers.IsArbitrarySampleRateActive(m_pvtMeasurement.DataDictionary)) ? -50 : -40;
            //hotfix for signal problem on M90XA, workaround for FWE  M90XA-330
            string model = InstrumentServiceProvider.GetService<ISystemApplication>().Model;
            if (model.ToUpper().StartsWith("M90XA"))
            {
                rfBurstTriggerAbsLevel = -40;
            }
            if (DataDictionary.Contains(NameStringRfBurstTrigger.Level))
            {
                DataDictionary.SafeGet<IAmplitudeParameter>(NameStringRfBurstTrigger.Level).DefaultValue = rfBurstTriggerAbsLevel;
                DataDictionary.SafeGet<IAmplitudeParameter>(NameStringRfBurstTrigger.Level).Value = rfBurstTriggerAbsLevel;
            }
            if (DataDictionary.Contains(NameStringRfBurstTrigger.LevelHw))
            {
                DataDictionary.SafeGet<IAmplitudeParameter>(NameStringRfBurstTrigger.LevelHw).DefaultValue = rfBurstTriggerAbsLevel;
                DataDictionary.SafeGet<IAmplitudeParameter>(NameStringRfBurstTrigger.LevelHw).Value = rfBurstTriggerAbsLevel;
            }
        }

        private LteAdvChannelInfoParameterAgrs CreateChannelParameterArgs()
        {
            // Bundles the constants into factory arguments. The two array-valued bandwidths carry
            // separate Bs and Ms defaults, while channel power has a single default. All three
            // share the 100 kHz to 20 MHz range.
            LteAdvChannelInfoParameterAgrs args = new LteAdvChannelInfoParameterAgrs()
            {
                AcpNoiseBw = new LteAdvChannelInfoParameterArrayArg()
                {
                    DefaultBs = DefaultValueACPNoiseBwBs,
                    DefaultMs = DefaultValueACPNoiseBwMs,
                    Max = MaxValueACPNoiseBw,
                    Min = MinValueACPNoiseBw,
                },
                SemIntegBw = new LteAdvChannelInfoParameterArrayArg()
                {
                    DefaultBs = DefaultValueSEMIntegBwBs,
                    DefaultMs = DefaultValueSEMIntegBwMs,
                    Max = MaxValueSEMIntegBw,
                    Min = MinValueSEMIntegBw,
                },
                ChpIntegBw = new LteAdvChannelInfoParameterArg()
                {
                    Default = DefaultValueCHPIntegBw,
                    Max = MaxValueCHPIntegBw,
                    Min = MinValueCHPIntegBw,
                }
            };

            return args;
        }

        private void InitializeSerializers()
        {
            // Registers the FDD format serializers for CEVM and modulation analysis under their
            // data container types. The properties read here must already hold the measurements
            // created in Initialize.
            this.DataSerializers.Add(DataContainerType.FddLteAdvCevmFormatParameterSet, CevmMeasurement.FormatParameterSetSerializer);
            this.DataSerializers.Add(DataContainerType.FddLteAdvModulationAnalysisFormatParameterSet, EvmMeasurement.FormatParameterSetSerializer);
        }

        // If their OS/source is configured to run a Command Line Application as the default,
        // stop them from running this as a command line application.
        [STAThreadAttribute]
        static void Main()
        {
            // This won't work on its own - they need to run it via SignalAnalysis XSA.exe GUI program
            MessageBox.Show("LTE-Advanced FDD Measurement Application must be launched from xSA.exe");
        }

        protected override void DoStart()
        {
            // On start, the preamp external gain is disabled and the Ms, Bts and both loss gains
            // are enabled. The device handler then runs once, directly with a null sender, so the
            // gain selection matches the current radio device.
            DataDictionary.SafeGet<IRelativeAmplitudeParameter>(NameStringPowerRf.ExtGainPreampDb).Enabled = false;
            DataDictionary.SafeGet<IRelativeAmplitudeParameter>(NameStringPowerRf.ExtGainMsDb).Enabled = true;
            DataDictionary.SafeGet<IRelativeAmplitudeParameter>(NameStringPowerRf.ExtGainBtsDb).Enabled = true;
            DataDictionary.SafeGet<IRelativeAmplitudeParameter>(NameStringPowerRf.ExtGainMsLossDb).Enabled = true;
            DataDictionary.SafeGet<IRelativeAmplitudeParameter>(NameStringPowerRf.ExtGainBtsLossDb).Enabled = true;
            DeviceSelection_ValueChanged(null, EventArgs.Empty);

            // Set LteAdv mode in entire carrier info
            LteAdvEntireCarrierInfo.Mode = LteAdvEntireCarrierInfo.LteAdvMode.Fdd;

            // Mode is static carrier info state, so it is set to FDD again just above. Amplitude
            // corrections are switched on before the base start.
            SetAmplitudeCorrectionStates(true);

            base.DoStart();
        }

        protected override void DoStop()
        {
            // Amplitude corrections are turned off before the base stop, the reverse of DoStart.
            SetAmplitudeCorrectionStates(false);

            base.DoStop();
        }

        protected override void AddScpi(ScpiTree theTree)
        {
            // The calculator nodes go in before the base tree. The power parameter set and
            // sub-block nodes follow, and AddCCSublockScpi uses the FindNode result for
            // [:SENSe]:CCARrier directly, so that node must exist by then.
            m_calcClimitsFail.AddScpi(theTree);
            m_calcDataCompPeak.AddScpi(theTree);
            base.AddScpi(theTree);
            base.AddInitPauResCommands(theTree);

            m_powerParameterSetScpi.AddScpi(theTree);
            AddCCSublockScpi();

            //Carrier Config Preset Parameter Commands
            m_carrierConfigPresetConfig.TreeForSCPI = _scpiTree;
            // The preset helper receives the tree before it adds its commands.
            m_carrierConfigPresetConfig.AddCCConfigPresetETC2Scpi();

            // File recall commands under MMEMory:LOAD. MASK loads a preset mask, SETup takes a
            // carrier selector and then a file name, and EVMSetup, SSSetup and VSASetup all recall
            // with the Bwcc carrier. Each is added only when disk access is allowed.
            AddRecallScpi("MMEMory:LOAD", "MASK", this.DoLoadPresetMask);
            AddRecallScpi("MMEMory:LOAD", "SETup", this.LoadCCSetupParams);
            AddRecallScpi("MMEMory:LOAD", "EVMSetup", this.LoadCCSetupParamsBwcc);
            AddRecallScpi("MMEMory:LOAD", "SSSetup", this.LoadCCSetupParamsBwcc);
            AddRecallScpi("MMEMory:LOAD", "VSASetup", this.LoadCCSetupParamsBwcc);
        }

        private void OnMeasurementSwitched(object sender, EventArgs e)
        {
            // Resets the limits-fail result on every switch. The data source stays changeable only
            // for measurements implementing IIQCaptureMeasurement. For any other measurement it is
            // forced back to Instrument before being disabled, so a disabled selector never holds
            // another source.
            this.m_calcClimitsFailResult.Value = true;
            var measurement = CurrentMeasurement as IIQCaptureMeasurement;
            if (measurement != null)
            {
                this.m_dataSource.Enabled = true;
            }
            else
            {
                this.m_dataSource.Value = DataSourceSoapp.Instrument;
                this.m_dataSource.Enabled = false;
            }
        }

        private void InitializeAppParamDepInfo()
        {
            // Registers dependency rules with the resolver. Initialize calls
            // DependencyResolver.Init only after this method, so every rule must be added here or
            // earlier.
            DependencyResolver.Add(new Agilent.SA.Measurements.VSA.PureSuperiorDepInfo(DataDictionary, NameStringVsaMeasOther.AmpcorTableEditorState));
            DependencyResolver.Add(new CorrectionStateDepInfo(DataDictionary));
            DependencyResolver.Add(new Agilent.SA.Measurements.VSA.PureSuperiorDepInfo(DataDictionary, NameStringVsaMeasOther.MPAdapterAmpcorTableEditorState));
            DependencyResolver.Add(new MPAdapterCorrectionStateDepInfo(DataDictionary));

            DependencyResolver.Add(new NumberOfComponentCarriersDepInfo(DataDictionary));
            DependencyResolver.Add(new EMTCAnalysisDepInfo(DataDictionary));

            DependencyResolver.Add(new SelectedComponentCarrierDepInfo(DataDictionary));
            DependencyResolver.Add(new ComponentCarrierFreqOffsetDepInfo(DataDictionary));

            DependencyResolver.Add(new DemodLteBWDepInfo(DataDictionary));

            DependencyResolver.Add(new CarrierRefFrequencyDepInfo(this.DataDictionary));

            DependencyResolver.Add(new AppCenterFrequencyDepInfo(DataDictionary));

            DependencyResolver.Add(new CenterFrequencyAutoDepInfo(DataDictionary));
            DependencyResolver.Add(new CenterFrequencyOffsetDepInfo(DataDictionary));
            DependencyResolver.Add(new SubBlockDepInfo(DataDictionary));
            DependencyResolver.Add(new LteAdvRFBWDepInfo(DataDictionary));

            DependencyResolver.Add(new TddConfigRelativeToComponentCarrierDepInfo(DataDictionary));

            DependencyResolver.Add(new MultiCarrierArrayDepInfo(DataDictionary));

            DependencyResolver.Add(new RadioDeviceDepInfo(DataDictionary));

            DependencyResolver.Add(new Common.DR.PureSuperiorDepInfo(DataDictionary, NameStringMeas.AllocationBreakPoint, false));
            DependencyResolver.Add(new Common.DR.PureSuperiorDepInfo(DataDictionary, NameStringApp.CarrierAllocation, false));
            DependencyResolver.Add(new Common.DR.PureSuperiorDepInfo(DataDictionary, "DemodLTELinkType", false));

            // Four rules are added for each carrier against that carrier's power parameter set,
            // keyed by the carrier index as a string; for example, carrier 1 uses "1". The SEM and
            // channel power rules also get those measurements' dictionaries, so m_semMeasurement
            // and m_chpMeasurement must already exist.
            IDataDictionary semDataDictionary = m_semMeasurement.DataDictionary;
            IDataDictionary chpDataDictionary = m_chpMeasurement.DataDictionary;
            for (int i = 0; i < LteAdvEntireCarrierInfo.MaxComponentCarrierNumber; i++)
            {
                string componentCarrierNumber = i.ToString();
                // The as-cast gives null unless the entry is a concrete DataDictionary, which the
                // sets built in InitializePowerMeasurementParameters are.
                DataDictionary parameterSet = DataDictionary[LteAdvNameStrings.LteAdvPowerMeasParamSet[i]] as DataDictionary;
                DependencyResolver.Add(new InstigationDepInfo(parameterSet.SafeGet<IParameter>("DemodLTEBW"), NameStringProtocolDecoder.CevmModeBwDepInfo + componentCarrierNumber));
                DependencyResolver.Add(new AcpMeasurementNoiseBwDepInfo(parameterSet, componentCarrierNumber));
                DependencyResolver.Add(new SemIntegBwDepInfo(parameterSet, semDataDictionary, componentCarrierNumber));
                DependencyResolver.Add(new ChpIntegBwDepInfo(parameterSet, chpDataDictionary, componentCarrierNumber));
            }

            DependencyResolver.Add(new PresetToStandardDepInfo(this.DataDictionary));
            DependencyResolver.Add(new ModeOfOperationsDepInfo(DataDictionary));
        }

        protected override void Dispose(bool disposing)
        {
            // Handlers are detached only on explicit disposal. The preset helper reference is
            // cleared in both cases before the base dispose.
            if (disposing)
            {
                // Detach Event handlers
                MeasurementSwappedEvent -= OnMeasurementSwitched;
                if (m_radioDevice != null)
                {
                    m_radioDevice.ValueChanged -= DeviceSelection_ValueChanged;
                }
                if (m_carrierConfigPresetConfig != null)
                {
                    m_carrierConfigPresetConfig.DisposeCarrierConfigPresetEvents();
                }
            }

            m_carrierConfigPresetConfig = null;
            base.Dispose(disposing);
        }

        #region Recall

        private void AddRecallScpi(string parent_mnemonic, string mnemonic, Action<string> action)
        {
            // Adds a command node under the given parent whose single required string parameter is
            // the file name, handed to action when the command runs. When disk access is not
            // allowed, nothing is added and the command is absent.
            if (LicenseUtil.IsDiskAccessAllowed)
            {
                ScpiNode parent = _scpiTree.FindNode(parent_mnemonic);
                StringDataElement fileName = new StringDataElement(string.Empty);
                var functionAction = new CommandUIAction(action, null, fileName);
                var fileNameParam = new StringParameter(fileName);
                fileNameParam.IsOptional = false;
                ScpiCommand command = new ScpiCommand(new ScpiParameter[] { fileNameParam }, functionAction);
                parent.AddChild(new ScpiNode(mnemonic, command, null));
            }
        }

        private void AddRecallScpi(string parent_mnemonic, string mnemonic, Action<LteAdvExtendedCarrier, string> action)
        {
            // Two-parameter form: an enum selecting the carrier setup type, then the file name,
            // passed to action in that order. The enum element starts at -1 cast unchecked into
            // LteAdvExtendedCarrier.
            if (LicenseUtil.IsDiskAccessAllowed)
            {
                ScpiNode parent = _scpiTree.FindNode(parent_mnemonic);
                StringDataElement fileName = new StringDataElement(string.Empty);
                EnumDataElement ccSetupParamsType = new EnumDataElement(unchecked((LteAdvExtendedCarrier)(-1)));
                var functionAction = new CommandUIAction(action, null, ccSetupParamsType, fileName);
                var fileNameParam = new StringParameter(fileName);
                var ccSetupParamsTypeParam = new EnumParameter(ccSetupParamsType);
                ScpiCommand command = new ScpiCommand(new ScpiParameter[] { ccSetupParamsTypeParam, fileNameParam }, functionAction);
                parent.AddChild(new ScpiNode(mnemonic, command, null));
            }
        }

        private void DoLoadPresetMask(string fileName)
        {
            // Resolves the file inside the masks subfolder of this application's default data
            // directory and recalls it. Nothing happens when no save/recall service is available.
            var saveRecallService = InstrumentServiceProvider.GetService<ISaveRecallService>();
            if (saveRecallService != null)
            {
                var preset_mask_directory = Path.Combine(SaveRecallHelper.GetDataDefaultDirectory(this.ScpiName), "masks");
                fileName = CombineWithinDirectory(preset_mask_directory, fileName);
                saveRecallService.DoRecallPresetMaskFile(fileName);
            }
        }

        private void LoadCCSetupParams(LteAdvExtendedCarrier ccSetupParamsIndex, string fileName)
        {
            // Stops the application before recalling and restarts it afterwards only if it is
            // selected. The recall runs only when both the save/recall service and the CEVM
            // measurement exist.
            Stop();

            var saveRecallService = InstrumentServiceProvider.GetService<ISaveRecallService>();
            if ((saveRecallService != null) && (m_cevmMeasurement != null))
            {
                // Both serializers are configured before either reads the file. Both then recall
                // the same evmsetup file with the current carrier count and the chosen carrier
                // index, CEVM passing true and EVM false as the last argument.
                m_cevmMeasurement.FormatParameterSetSerializer.SetConfiguration();
                m_evmMeasurement.FormatParameterSetSerializer.SetConfiguration();

                var evm_setup_directory = Path.Combine(SaveRecallHelper.GetDataDefaultDirectory(this.ScpiName), "evmsetup");
                fileName = CombineWithinDirectory(evm_setup_directory, fileName);
                int numOfCompCarriers = DataDictionary.SafeGet<IIntParameter>(NameStringMultiCarrier.NumComponentCarriers).Value;
                m_cevmMeasurement.FormatParameterSetSerializer.RecallComponentCarriersSetupFile(numOfCompCarriers, (int)ccSetupParamsIndex, fileName, true);
                m_evmMeasurement.FormatParameterSetSerializer.RecallComponentCarriersSetupFile(numOfCompCarriers, (int)ccSetupParamsIndex, fileName, false);
            }

            if (IsSelected)
            {
                Start();
            }
        }

        private void LoadCCSetupParamsBwcc(string fileName)
        {
            this.LoadCCSetupParams(LteAdvExtendedCarrier.Bwcc, fileName);
        }

        private static string CombineWithinDirectory(string directory, string fileName)
        {
            // Resolves fileName against directory and throws ArgumentException for any result
            // outside it. The trailing separator stops a sibling folder such as masks2 from
            // passing the prefix test for masks. For example, with base D:\data\masks, "a.msk"
            // gives D:\data\masks\a.msk, while "..\x.msk" resolves to D:\data\x.msk and throws. A
            // rooted fileName replaces the base in Path.Combine and is rejected the same way; the
            // comparison ignores case.
            string baseDirectory = Path.GetFullPath(directory);
            if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDirectory += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(Path.Combine(baseDirectory, fileName));
            if (!fullPath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("File name must refer to a file inside " + directory, "fileName");
            }

            return fullPath;
        }

        private void AddCCSublockScpi()
        {
            // Adds an SBLock node with a numeric suffix under [:SENSe]:CCARrier, holding three
            // query-only children. Each child's default comes from the first array element or the
            // gap default, with limits of -1e10 to 1e10 Hz.
            ScpiNode CCARParentNode = _scpiTree.FindNode("[:SENSe]:CCARrier");
            ScpiNode SBLockNode = new ScpiNode("SBLock", null, null);
            CCARParentNode.AddChild(SBLockNode);

            NumericSuffixDataElement sublockNumSuffix = new NumericSuffixDataElement(2);
            SBLockNode.NumericSuffix = sublockNumSuffix;

            //Bandwidth
            var freq_param_accuracy = AccuracyFactory.Fixed(10);
            double sbBandWidthDefault = DataDictionary.SafeGet<IFrequencyParameterArray>(NameStringApp.SubBlockBandWidthArray)[0].DefaultValue;
            FrequencyDataElement sbBandwidth = new FrequencyDataElement(sbBandWidthDefault, freq_param_accuracy, (NumericConstraint)(-1e10), (NumericConstraint)1e10);
            // The suffix is one-based: BWIDth with suffix 1 returns array element 0. The lambda
            // reads the dictionary each time the query runs, so it reports the current value
            // rather than the one at tree build time.
            var sbBandWidthAction = new QueryUIAction(new Func<int, double>((int index) => { return DataDictionary.SafeGet<IFrequencyParameterArray>(NameStringApp.SubBlockBandWidthArray)[index - 1].Value; }), sbBandwidth, sublockNumSuffix);
            var sbBWParam = new ScpiNumericParameter<double>(sbBandwidth);
            ScpiQuery sbBWQuery = new ScpiQuery(null, sbBandWidthAction, sbBWParam);
            ScpiNode sbBWidthNode = new ScpiNode("BWIDth", null, sbBWQuery);
            SBLockNode.AddChild(sbBWidthNode);

            //Sub block CenterFreq
            double sbCenterFreqDefault = DataDictionary.SafeGet<IFrequencyParameterArray>(NameStringApp.SubBlockCenterFreqArray)[0].DefaultValue;
            FrequencyDataElement sbCenterFreq = new FrequencyDataElement(sbCenterFreqDefault, freq_param_accuracy, (NumericConstraint)(-1e10), (NumericConstraint)1e10);
            // CENTer indexes the sub-block center frequency array the same way, at suffix minus
            // one.
            var sbCenterFreqAction = new QueryUIAction(new Func<int, double>((int index) => { return DataDictionary.SafeGet<IFrequencyParameterArray>(NameStringApp.SubBlockCenterFreqArray)[index - 1].Value; }), sbCenterFreq, sublockNumSuffix);
            var sbCenterFreqParam = new ScpiNumericParameter<double>(sbCenterFreq);
            ScpiQuery sbCenterFreqQuery = new ScpiQuery(null, sbCenterFreqAction, sbCenterFreqParam);
            ScpiNode sbCenterFreqNode = new ScpiNode("CENTer", null, sbCenterFreqQuery);
            SBLockNode.AddChild(sbCenterFreqNode);

            // Gap
            double sbGapDefault = DataDictionary.SafeGet<IFrequencyParameter>(NameStringApp.SubBlockGap).DefaultValue;
            FrequencyDataElement sbGap = new FrequencyDataElement(sbGapDefault, freq_param_accuracy, (NumericConstraint)(-1e10), (NumericConstraint)1e10);
            // GAP ignores the suffix and always returns the single sub-block gap value.
            var sbGapAction = new QueryUIAction(new Func<int, double>((int index) => { return DataDictionary.SafeGet<IFrequencyParameter>(NameStringApp.SubBlockGap).Value; }), sbGap, sublockNumSuffix);
            var sbGapParam = new ScpiNumericParameter<double>(sbGap);
            ScpiQuery sbGapQuery = new ScpiQuery(null, sbGapAction, sbGapParam);
            ScpiNode sbGapNode = new ScpiNode("GAP", null, sbGapQuery);
            SBLockNode.AddChild(sbGapNode);
        }

        #endregion

        public override void RecallStateCore(IDataDictionary dictionary, Hashtable data)
        {
            // Saved state stored under the legacy application name is mapped onto current
            // parameters. Otherwise the state under this application's name is trimmed and passed
            // to the base recall. If neither key is present, or the current entry is not a
            // Hashtable, nothing is recalled.
            bool legacyApp = false;

            if (data.Contains(LegacyApplicationName))
            {
                Hashtable legacyHash = data[LegacyApplicationName] as Hashtable;
                // Link type and mirror spectrum are restored whenever present. Bandwidth and
                // mirror setting go to carrier 0, and the mirror value becomes Inverted only when
                // the saved one was Inverted.
                if (legacyHash.Contains("DemodLTELinkType"))
                {
                    DataDictionary.SafeGet<IEnumParameter>("DemodLTELinkType").Value = (LteLinkType)legacyHash["DemodLTELinkType"];
                }

                if (legacyHash.Contains("DemodLTEBW"))
                {
                    legacyApp = true;
                    DataDictionary.SafeGet<IEnumParameterArray>("ModeDemodLTEBW")[0].Value = (LteBWType)legacyHash["DemodLTEBW"];
                }
                if(legacyHash.Contains(NameStringMeas.MirrorSpectrum))
                {
                    DataDictionary.SafeGet<IEnumParameterArray>("ModeDemodLTEMirrorSpectrumArray")[0].Value = ((SpectrumOrderType)legacyHash[NameStringMeas.MirrorSpectrum] == SpectrumOrderType.Inverted ? LteAdvEvmCommon.SpectrumOrderType.Inverted : LteAdvEvmCommon.SpectrumOrderType.Normal);
                }

                // Measurement states and the whole legacy data collection are applied only when a
                // legacy bandwidth was found.
                if (legacyApp)
                {
                    // Each measurement whose name appears in the legacy table receives its own
                    // sub-table.
                    foreach (KeyValuePair<string, IMeasurement> meas_pair in this._measurementContainer)
                    {
                        IMeasurement measurement = meas_pair.Value;
                        if (legacyHash.ContainsKey(measurement.Name))
                        {
                            measurement.RecallingState(legacyHash[measurement.Name] as Hashtable);
                        }
                    }
                    ((ISaveRecallable)DataDictionary).SetDataCollection(legacyHash);
                }
            }
            else
            {
                Hashtable appHash = data[ApplicationName] as Hashtable;
                if (appHash != null)
                {
                    // When fewer carriers were saved than the maximum, parameter sets beyond the
                    // saved count are removed from the modulation analysis and CEVM tables. For
                    // example, with two saved carriers, indexes 2 up to the maximum minus one are
                    // dropped. With no saved count nothing is removed.
                    int numOfComponentCarriers = 1;
                    if (appHash.Contains(NameStringMultiCarrier.NumComponentCarriers))
                    {
                        numOfComponentCarriers = (int)appHash[NameStringMultiCarrier.NumComponentCarriers];
                        if (numOfComponentCarriers < LteAdvEntireCarrierInfo.MaxComponentCarrierNumber)
                        {
                            int start = numOfComponentCarriers;
                            foreach (KeyValuePair<string, IMeasurement> meas_pair in this._measurementContainer)
                            {
                                IMeasurement measurement = meas_pair.Value;
                                if ((measurement.Name == NameStringApp.ModulationAnalysis) || (measurement.Name == NameStringApp.Cevm))
                                {
                                    var measurementHash = appHash[measurement.Name] as Hashtable;
                                    for (int i = start; i < LteAdvEntireCarrierInfo.MaxComponentCarrierNumber; i++)
                                    {
                                        measurementHash.Remove(Measurements.LteAdvEvm.LteAdvEvmNameStrings.LteAdvParamSet[i]);
                                    }
                                }
                            }
                        }
                    }

                    // The base recall sees the trimmed tables, because appHash is the same
                    // Hashtable instance stored in data.
                    base.RecallStateCore(dictionary, data);
                }
            }
        }

        /// <summary>
        /// Applies license limits before any measurement is built. Each restriction sets both
        /// Enabled and DefaultEnableState, so the current and default enable states of a parameter
        /// or enum member agree.
        /// </summary>
        private void InitializeParametersBasedOnLicenses()
        {
            // FDD Allows from User Manual
            // 1 CC - upto 20MHz
            IEnumParameterArray modeDemodLTEBW = this.DataDictionary.SafeGet<IEnumParameterArray>("ModeDemodLTEBW");
            IEnumParameter modeLTEPresetToStandardState = this.DataDictionary.SafeGet<IEnumParameter>("ModeLTEPresetToStandardState");
            // The FddVsaAppStart license caps the component carrier count at one.
            if (LteAdvUtils.CheckEnhancedLicense(FddLteAdvType.FddVsaAppStart))
            {
                this.DataDictionary.SafeGet<IIntParameter>(NameStringMultiCarrier.NumComponentCarriers).MaxValue = 1;
            }

            // Without the eMTC license, eMTC analysis, the BW1_4 bandwidth on every carrier and
            // the Cat_m1 preset are all disabled.
            if (!LteAdvUtils.CheckEnhancedLicense(FddLteAdvType.EmtcAnalysisMeasurement))
            {
                this.DataDictionary.SafeGet<IBooleanParameter>("DemodEMTCAnalysis").Enabled = false;
                this.DataDictionary.SafeGet<IBooleanParameter>("DemodEMTCAnalysis").DefaultEnableState = false;

                for (int i = 0; i < LteAdvEntireCarrierInfo.MaxComponentCarrierNumber; i++)
                {
                    modeDemodLTEBW[i].GetEnumMemberInfo(LteBWType.BW1_4).Enabled = false;
                    modeDemodLTEBW[i].GetEnumMemberInfo(LteBWType.BW1_4).DefaultEnableState = false;
                }

                modeLTEPresetToStandardState.GetEnumMemberInfo(LteStandards.Cat_m1).Enabled = false;
                modeLTEPresetToStandardState.GetEnumMemberInfo(LteStandards.Cat_m1).DefaultEnableState = false;
            }

            // IF only EMTC is installed.
            if (!LteAdvUtils.CheckEnhancedLicense(FddLteAdvType.FddVsaAppStart)
                && !LteAdvUtils.CheckEnhancedLicense(FddLteAdvType.Fdd2ComponentCarriers)
                && LteAdvUtils.CheckEnhancedLicense(FddLteAdvType.EmtcAnalysisMeasurement))
            {
                // Reached only when eMTC is the only one of the three licenses present. The
                // carrier count is capped at one, and BW1_4 becomes the default of the array and
                // of each element. BW3 through BW20 and the five FDD presets are disabled, and
                // Cat_m1 becomes the preset default. This branch needs the eMTC license, so it
                // never follows the branch above that disables BW1_4.
                this.DataDictionary.SafeGet<IIntParameter>(NameStringMultiCarrier.NumComponentCarriers).MaxValue = 1;
                modeDemodLTEBW.DefaultValue = LteBWType.BW1_4;
                for (int i = 0; i < LteAdvEntireCarrierInfo.MaxComponentCarrierNumber; i++)
                {
                    modeDemodLTEBW[i].DefaultValue = LteBWType.BW1_4;

                    modeDemodLTEBW[i].GetEnumMemberInfo(LteBWType.BW3).Enabled = false;
                    modeDemodLTEBW[i].GetEnumMemberInfo(LteBWType.BW3).DefaultEnableState = false;

                    modeDemodLTEBW[i].GetEnumMemberInfo(LteBWType.BW5).Enabled = false;
                    modeDemodLTEBW[i].GetEnumMemberInfo(LteBWType.BW5).DefaultEnableState = false;

                    modeDemodLTEBW[i].GetEnumMemberInfo(LteBWType.BW10).Enabled = false;
                    modeDemodLTEBW[i].GetEnumMemberInfo(LteBWType.BW10).DefaultEnableState = false;

                    modeDemodLTEBW[i].GetEnumMemberInfo(LteBWType.BW15).Enabled = false;
                    modeDemodLTEBW[i].GetEnumMemberInfo(LteBWType.BW15).DefaultEnableState = false;

                    modeDemodLTEBW[i].GetEnumMemberInfo(LteBWType.BW20).Enabled = false;
                    modeDemodLTEBW[i].GetEnumMemberInfo(LteBWType.BW20).DefaultEnableState = false;
                }

                modeLTEPresetToStandardState.DefaultValue = LteStandards.Cat_m1;

                modeLTEPresetToStandardState.GetEnumMemberInfo(LteStandards.Fdd20MHz20MHz).Enabled = false;
                modeLTEPresetToStandardState.GetEnumMemberInfo(LteStandards.Fdd20MHz20MHz).DefaultEnableState = false;

                modeLTEPresetToStandardState.GetEnumMemberInfo(LteStandards.Fdd10MHz10MHz).Enabled = false;
                modeLTEPresetToStandardState.GetEnumMemberInfo(LteStandards.Fdd10MHz10MHz).DefaultEnableState = false;

                modeLTEPresetToStandardState.GetEnumMemberInfo(LteStandards.Fdd10MHz20MHz).Enabled = false;
                modeLTEPresetToStandardState.GetEnumMemberInfo(LteStandards.Fdd10MHz20MHz).DefaultEnableState = false;

                modeLTEPresetToStandardState.GetEnumMemberInfo(LteStandards.Fdd15MHz15MHz).Enabled = false;
                modeLTEPresetToStandardState.GetEnumMemberInfo(LteStandards.Fdd15MHz15MHz).DefaultEnableState = false;

                modeLTEPresetToStandardState.GetEnumMemberInfo(LteStandards.Fdd15MHz20MHz).Enabled = false;
                modeLTEPresetToStandardState.GetEnumMemberInfo(LteStandards.Fdd15MHz20MHz).DefaultEnableState = false;
            }
        }
    }
}
