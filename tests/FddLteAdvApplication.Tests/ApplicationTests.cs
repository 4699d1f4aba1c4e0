/*
 * xUnit tests that drive the LTE-Advanced FDD application through the Host helper, which builds it
 * the way the launcher does for a chosen product family, model and set of platform database
 * values. The tests check results through parameters read from the application's data dictionary,
 * through SCPI lines and through the captured log. The classes group checks on loading and
 * licensing, on the view and its panels, on start, stop, preset and measurement switching, and on
 * saving and recalling state. Each test builds its own Host, and Host sets static state, so these
 * tests depend on the assembly-level attribute in Host.cs that turns off parallel runs.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Agilent.SA.AppCommon;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Interfaces;
using Agilent.SA.Measurements.LteAdvCommon;
using Agilent.SA.Measurements.LteAdvEvm;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Agilent.SA.Utils.LteAdv;
using Keysight.SA.Data;
using Keysight.SA.InstConfInterfaces;
using Xunit;

namespace Agilent.SA.FddLteAdv.Tests
{
    /// <summary>
    /// Checks what the application sets up at load time: the measurement list, license gating,
    /// platform limits and shared parameters.
    /// </summary>
    public class LoadTests
    {
        [Fact]
        public void DirectStartSaysToLaunchFromXsa()
        {
            // Main is non-public and static, so it is found by reflection and invoked with no
            // target and a null argument array. A direct start is expected to show exactly one
            // dialog, which is answered OK.
            MethodInfo main = typeof(FddLteAdvApplication).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            string[] dialogs = Host.AnswerDialogs(DialogResult.OK, () => main.Invoke(null, null));
            Assert.Equal(new[] { "LTE-Advanced FDD Measurement Application must be launched from xSA.exe" }, dialogs);
        }

        /// <summary>
        /// Each row gives the product family, the measurement requested at Initialize, the expected
        /// measurement names in order, and the name expected to be current. For example, TwoPort
        /// with no request lists CHP through CEVM and lands on CHP. A request for PST on Vxt89621,
        /// which does not list PST, also lands on CHP.
        /// </summary>
        [Theory]
        [InlineData(ProductFamilyEnum.XSeries, null, "CHP OBW ACP SEM SPUR PVT Modulation Analysis CEVM PST MON WAV", "MON")]
        [InlineData(ProductFamilyEnum.TwoPort, null, "CHP OBW ACP SEM SPUR PVT Modulation Analysis CEVM", "CHP")]
        [InlineData(ProductFamilyEnum.Vxt89621, "PST", "CHP OBW ACP SEM SPUR PVT Modulation Analysis CEVM", "CHP")]
        [InlineData(ProductFamilyEnum.M8196, "CEVM", "CHP OBW ACP SEM PVT Modulation Analysis CEVM PST MON WAV", "CEVM")]
        public void MeasurementsFollowTheProductFamily(ProductFamilyEnum family, string meas, string expected, string current)
        {
            var host = new Host(family, meas);
            // The names are joined with spaces, so "Modulation Analysis" shows up as two words in
            // the expected string even though it is one measurement. Measurements is read through
            // the IApplication interface.
            Assert.Equal(expected, string.Join(" ", ((IApplication)host.App).Measurements.Select(m => m.Name)));
            Assert.Equal(current, host.App.CurrentMeasurement.Name);
        }

        [Fact]
        public void UnlicensedFeaturesAreDisabled()
        {
            var host = new Host();
            // Without licenses, eMTC analysis and the Cat_m1 preset entry are disabled. In every
            // carrier's bandwidth array entry, BW1_4 is off while BW3 stays on.
            Assert.False(host.Get<IBooleanParameter>("DemodEMTCAnalysis").Enabled);
            Assert.False(host.Get<IEnumParameter>("ModeLTEPresetToStandardState").GetEnumMemberInfo(LteStandards.Cat_m1).Enabled);
            IEnumParameterArray bandwidths = host.Get<IEnumParameterArray>("ModeDemodLTEBW");
            for (int i = 0; i < bandwidths.Length; i++)
            {
                Assert.False(bandwidths[i].GetEnumMemberInfo(LteBWType.BW1_4).Enabled);
                Assert.True(bandwidths[i].GetEnumMemberInfo(LteBWType.BW3).Enabled);
            }
            // Both uplink BER switches are expected off, and the component carrier count is capped
            // at 5.
            Assert.False(host.Get<IBooleanParameter>(NameStringApp.CevmUlUncodedBerEnable).Value);
            Assert.False(host.Get<IBooleanParameter>(NameStringApp.CevmUlCodedBerEnable).Value);
            Assert.Equal(5, host.Get<IIntParameter>(Measurements.Interfaces.MultiCarrier.NameStringMultiCarrier.NumComponentCarriers).MaxValue);
        }

        [Fact]
        public void PlatformDatabaseLimitsCenterFrequencyOffset()
        {
            // The Host is given 8.4e9 as the platform database frequency maximum. The offset range
            // is expected to be symmetric at that maximum less 2, and writing 9e9 is expected to
            // clamp to 8.4e9 - 2 rather than throw.
            IFrequencyParameter offset = new Host(freqMax: 8.4e9).Get<IFrequencyParameter>(NameStringMeas.CenFreqOffset);
            Assert.Equal(8.4e9 - 2, offset.MaxValue);
            Assert.Equal(-(8.4e9 - 2), offset.MinValue);
            offset.Value = 9e9;
            Assert.Equal(8.4e9 - 2, offset.Value);
        }

        [Fact]
        public void HostExampleReadsItsDefaultsUnderACommaCulture()
        {
            // Runs a separate XsaHost.exe under mono with a German locale, whose decimal separator
            // is a comma, and redirects stdin and stdout so the test can talk to it.
            var start = new ProcessStartInfo("mono", "XsaHost.exe")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            start.EnvironmentVariables["LC_ALL"] = "de_DE.UTF-8";
            using (Process host = Process.Start(start))
            {
                host.StandardInput.WriteLine("PARAM Cen Freq Offset=1e12");
                // Closing stdin ends the host's input so that it can finish. Reading stdout to the
                // end before WaitForExit keeps the child from blocking on a full output pipe.
                host.StandardInput.Close();
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                // 1e12 is above the default 26.5e9 maximum, so the host is expected to clamp it to
                // 26.5e9 - 2, as in the in-process test. That result is a whole number, so its
                // printed form has no decimal separator that could differ by culture.
                Assert.Contains("Cen Freq Offset = " + (26.5e9 - 2) + Environment.NewLine, output);
            }
        }

        /// <summary>
        /// On N9020B the level is -40 unless the arbitrary sample rate flag is set, which gives
        /// -50. m90xa stays at -40 even with the flag set, so the lower level depends on both the
        /// model and the flag. The value and the default must agree.
        /// </summary>
        [Theory]
        [InlineData("N9020B", false, -40)]
        [InlineData("N9020B", true, -50)]
        [InlineData("m90xa", true, -40)]
        public void RfBurstTriggerLevelFollowsIfPathAndModel(string model, bool arbitrarySampleRate, double level)
        {
            var trigger = new Host(model: model, arbitrarySampleRate: arbitrarySampleRate).Get<IAmplitudeParameter>(NameStringRfBurstTrigger.Level);
            Assert.Equal(level, trigger.Value);
            Assert.Equal(level, trigger.DefaultValue);
        }

        [Fact]
        public void EachCarrierHasItsOwnPowerParameterSet()
        {
            var host = new Host();
            IEnumParameterArray bandwidths = host.Get<IEnumParameterArray>("ModeDemodLTEBW");
            // For every carrier index below MaxComponentCarrierNumber, the power parameter set is
            // expected to hold the very same bandwidth object as the mode-level array entry. Each
            // set starts with 5e6 for CHP integration bandwidth and 4.515e6 in SEM entry 1.
            for (int i = 0; i < LteAdvEntireCarrierInfo.MaxComponentCarrierNumber; i++)
            {
                var set = host.Get<Data.IDataDictionary>(LteAdvNameStrings.LteAdvPowerMeasParamSet[i]);
                Assert.Same(bandwidths[i], set["DemodLTEBW"]);
                Assert.Equal(5e6, set.SafeGet<IFrequencyParameter>("CHP Integration BW").Value);
                Assert.Equal(4.515e6, set.SafeGet<IFrequencyParameterArray>("SEM Integration BW")[1].Value);
            }
            // The sets share the bandwidth parameter but not the CHP integration bandwidth:
            // carriers 0 and 1 hold distinct objects, so a change on one carrier stays on that
            // carrier.
            Assert.NotSame(host.Get<Data.IDataDictionary>(LteAdvNameStrings.LteAdvPowerMeasParamSet[0])["CHP Integration BW"],
                host.Get<Data.IDataDictionary>(LteAdvNameStrings.LteAdvPowerMeasParamSet[1])["CHP Integration BW"]);
        }

        [Fact]
        public void CenterFrequencyIsSharedWithTheSweptMeasurements()
        {
            // Center frequency is expected to be shared with exactly ACP, CHP, OBW and SEM, in
            // that order. The carrier reference frequency maps to the SCPI header shown, including
            // its <> slot.
            var sharing = new Host().App.SharingTable;
            Assert.Equal(new[] { "ACP", "CHP", "OBW", "SEM" }, sharing[NameStringMeas.CenterFrequency].Subordinates);
            Assert.Equal("[:SENSe]:CCARrier<>:REFerence", sharing[NameStringApp.CarrierRefFrequency].Scpi);
        }
    }

    public class ViewTests
    {
        [Fact]
        public void ViewShowsTheCurrentMeasurementAndOpensPanels()
        {
            // Builds the real view on the host's application. The view must hold one container per
            // measurement, show only the current one, and register the import and export panels
            // with the save-recall service.
            var host = new Host();
            // The service is cast to the concrete SaveRecallService so that its Registered table
            // can be read.
            var service = (SaveRecallService)InstrumentServiceProvider.GetService<ISaveRecallService>();
            using (var view = new FddLteAdvApplicationView(new InstrumentStyle(), host.App))
            {
                var containers = view.Controls.OfType<MeasViewContainer>().ToList();
                // Both sides are sorted by name, so the check does not depend on the order in
                // which the containers were added.
                Assert.Equal(((IApplication)host.App).Measurements.OrderBy(m => m.Name), containers.Select(c => c.Measurement).OrderBy(m => m.Name));
                Assert.Equal("MON", view.ActiveMeasurementView.Measurement.Name);
                Assert.Equal(new[] { "MON" }, containers.Where(c => c.Visible).Select(c => c.Measurement.Name));
                // Every container is cast to the VSA container subtype, so any other container
                // type makes this cast throw. Each container must also report Connected.
                Assert.All(containers, c => Assert.True(((Measurements.VSA.Display.VsaMeasViewContainerEx)c).Connected));

                Assert.Equal(typeof(LteAdvImportDataPanelInfo), ((SoftPanelActivationInfo)service.Registered["Import:LTEADVFDD"]).PanelType);
                Assert.IsType<LteAdvExportDataPanelInfo>(service.Registered["Export:LTEADVFDD"]);
                // The recall panel's trace update button is expected to be hidden for this
                // application.
                Assert.False(((RecallPanel)PanelBase.AppPanelProvider[typeof(RecallPanel)]).TraceUpdateButton.Visible);

                // Hardkey presses open panels through PanelBase.Context, so the panel type is read
                // there right after each press.
                view.PressHardkey("Mode Setup");
                Assert.Equal(typeof(LteAdvModeSetupPanelInfo), PanelBase.Context.PanelType);
                view.PressHardkey("Freq");
                Assert.Equal(typeof(LteAdvFreqPanelInfo), PanelBase.Context.PanelType);

                // Selecting a measurement on the application must also move the view's active
                // container, with no call made on the view.
                host.App.SelectMeasurement("SEM");
                Assert.Equal("SEM", view.ActiveMeasurementView.Measurement.Name);
            }
        }
    }

    public class LifeCycleTests
    {
        /// <summary>
        /// Reads Enabled of a relative amplitude parameter by name; the tests use it for the
        /// external gain entries.
        /// </summary>
        private static bool Enabled(Host host, string name) => host.Get<IRelativeAmplitudeParameter>(name).Enabled;

        [Fact]
        public void StartEnablesExternalGainsAndCorrections()
        {
            var host = new Host();
            // The radio device and gain selection are set before Start so the test can see what
            // Start changes. Afterwards the preamp gain is disabled, the four MS/BTS gain and loss
            // entries are enabled, and the selection has moved from Ms to Bts.
            host.Get<IEnumParameter>("Radio Device").Value = RadioDevice.Preamp;
            host.Get<IEnumParameter>("External Gain Select").Value = ExtGain.Ms;
            host.App.Start();
            Assert.False(Enabled(host, NameStringPowerRf.ExtGainPreampDb));
            Assert.True(new[] { NameStringPowerRf.ExtGainMsDb, NameStringPowerRf.ExtGainBtsDb, NameStringPowerRf.ExtGainMsLossDb, NameStringPowerRf.ExtGainBtsLossDb }.All(n => Enabled(host, n)));
            Assert.Equal(ExtGain.Bts, host.Get<IEnumParameter>("External Gain Select").Value);
            // Start turns amplitude corrections on and Stop turns them off again.
            Assert.True(host.Get<IBooleanParameter>(ApplicationBase.AmplitudeCorrections).Value);
            host.App.Stop();
            Assert.False(host.Get<IBooleanParameter>(ApplicationBase.AmplitudeCorrections).Value);
        }

        [Fact]
        public void RadioDeviceSelectsExternalGain()
        {
            var host = new Host();
            // A separate ExtGainEnum parameter is added to the dictionary to check that a radio
            // device change also reaches that name, not only External Gain Select. PREAMP set by
            // SCPI gives Bts, and Ms set directly gives Ms, on both parameters.
            var extGainEnum = new Data.EnumParameter<ExtGain>("ExtGainEnum", ExtGain.Ms);
            host.App.DataDictionary.Add(extGainEnum.Name, extGainEnum);
            host.Get<IEnumParameter>("External Gain Select").Value = ExtGain.Ms;
            host.Scpi("RADio:DEVice PREAMP");
            Assert.Equal(ExtGain.Bts, host.Get<IEnumParameter>("External Gain Select").Value);
            Assert.Equal(ExtGain.Bts, extGainEnum.Value);
            host.Get<IEnumParameter>("Radio Device").Value = RadioDevice.Ms;
            Assert.Equal(ExtGain.Ms, host.Get<IEnumParameter>("External Gain Select").Value);
            Assert.Equal(ExtGain.Ms, extGainEnum.Value);
        }

        /// <summary>
        /// Columns are: single attenuator, measurement, already continuous, dialog answer, expected
        /// dialog count, and final continuous state. Only PVT, with two attenuators and in single
        /// mode, asks: OK goes continuous and Cancel stays single. Being already continuous, using
        /// another measurement, or having a single attenuator means no dialog, and continuous ends
        /// on.
        /// </summary>
        [Theory]
        [InlineData(false, "PVT", false, DialogResult.OK, 1, true)]
        [InlineData(false, "PVT", false, DialogResult.Cancel, 1, false)]
        [InlineData(false, "PVT", true, DialogResult.Cancel, 0, true)]
        [InlineData(false, "CHP", false, DialogResult.Cancel, 0, true)]
        [InlineData(true, "PVT", false, DialogResult.Cancel, 0, true)]
        public void ContinuousModeAsksOnlyForPvtInSingleMode(bool singleAttenuator, string meas, bool continuous, DialogResult answer, int dialogs, bool result)
        {
            var host = new Host(singleAttenuator: singleAttenuator, meas: meas);
            host.App.ContinuousMode.Value = continuous;
            string[] shown = Host.AnswerDialogs(answer, () => host.Scpi("INITiate:CONTinuous ON"));
            Assert.Equal(dialogs, shown.Length);
            // Assert.All passes on an empty array, so in the rows with no dialog only the count is
            // really checked.
            Assert.All(shown, text => Assert.Contains("Do you still want to go to Continuous mode?", text));
            Assert.Equal(result, host.App.ContinuousMode.Value);
            // In every row, including the cancelled one, the measurement is expected to log that
            // it resumed.
            Assert.Contains(meas + " resumed", host.Log.ToString());
        }

        [Fact]
        public void PresetEnteredDuringPresetIsIgnored()
        {
            var host = new Host();
            var offset = host.Get<IFrequencyParameter>(NameStringMeas.CenFreqOffset);
            var center = host.Get<IFrequencyParameter>(NameStringMeas.CenterFrequency);
            // The offset is moved off its default so that the outer preset changes it and raises
            // ValueChanged.
            offset.Value = 1e6;
            center.Value = 2e9;
            double centerDuringPreset = 0;
            // The handler calls Preset again from inside the running preset, and that nested call
            // must do nothing. Center frequency read inside the handler is therefore still 2e9,
            // while the outer preset ends with 1e9.
            offset.ValueChanged += (s, e) => { host.App.Preset(false); centerDuringPreset = center.Value; };
            host.App.Preset(true);
            Assert.Equal(2e9, centerDuringPreset);
            Assert.Equal(1e9, center.Value);
            // Assert.Single fails if no line or more than one line mentions preset, so the nested
            // call must not log.
            Assert.Single(host.Log.ToString().Split('\n'), l => l.Contains("preset"));
        }

        /// <summary>
        /// Rows name the target measurement and whether Data Source is enabled there: CEVM,
        /// Modulation Analysis and WAV enable it, and ACP does not.
        /// </summary>
        [Theory]
        [InlineData("CEVM", true)]
        [InlineData("Modulation Analysis", true)]
        [InlineData("WAV", true)]
        [InlineData("ACP", false)]
        public void MeasurementSwitchResetsLimitAndDataSource(string meas, bool dataSourceEnabled)
        {
            var host = new Host();
            var dataSource = host.Get<IEnumParameter>("Data Source");
            // Starts on a measurement with the opposite Data Source state so that the switch
            // changes it: CHP when the target enables Data Source, CEVM otherwise.
            host.App.SelectMeasurement(dataSourceEnabled ? "CHP" : "CEVM");
            Assert.Equal(!dataSourceEnabled, dataSource.Enabled);
            // Recording is set and the fail limit is cleared before the switch. The switch is
            // expected to restore the limit to 1, and to keep Recording only where Data Source
            // stays enabled, falling back to Instrument elsewhere.
            dataSource.Value = DataSourceSoapp.Recording;
            host.Get<IBooleanParameter>(NameStringApp.CalcClimitsFail).Value = false;
            Assert.Equal("0", host.Scpi("CALCulate:CLIMits:FAIL?"));
            host.App.SelectMeasurement(meas);
            Assert.Equal("1", host.Scpi("CALCulate:CLIMits:FAIL?"));
            Assert.Equal(dataSourceEnabled, dataSource.Enabled);
            Assert.Equal(dataSourceEnabled ? DataSourceSoapp.Recording : DataSourceSoapp.Instrument, dataSource.Value);
        }

        [Fact]
        public void DisposeDetachesHandlers()
        {
            var host = new Host();
            // After Dispose, the parameter handlers must be gone. Changing the radio device leaves
            // the gain selection at Bts, and choosing a two-carrier preset leaves the carrier
            // count at 1.
            host.App.Dispose();
            host.Get<IEnumParameter>("Radio Device").Value = RadioDevice.Ms;
            host.Get<IEnumParameter>("ModeLTEPresetToStandardState").Value = LteStandards.Fdd10MHz20MHz;
            Assert.Equal(ExtGain.Bts, host.Get<IEnumParameter>("External Gain Select").Value);
            Assert.Equal(1, host.Get<IIntParameter>(Measurements.Interfaces.MultiCarrier.NameStringMultiCarrier.NumComponentCarriers).Value);
        }
    }

    public class RecallStateTests
    {
        /// <summary>
        /// Reaches the Cell ID of one carrier in a measurement's own dictionary, through that
        /// carrier's LteAdvParamSet entry.
        /// </summary>
        private static IIntParameter CellId(Host host, string meas, int carrier) =>
            host.App.GetMeasurement(meas).DataDictionary.SafeGet<Data.IDataDictionary>(LteAdvEvmNameStrings.LteAdvParamSet[carrier]).SafeGet<IIntParameter>("Cell ID");

        [Fact]
        public void CarriersBeyondTheSavedCountKeepTheirValues()
        {
            var host = new Host();
            string file = System.IO.Path.GetTempFileName();
            // This preset sets two carriers, so the saved state records a count of 2 even though
            // Cell IDs are also set on carrier index 2.
            host.Scpi("CCARrier:CONFig:PRESet FDD10MHZ20MHZ");
            foreach (string meas in new[] { "CEVM", "Modulation Analysis" })
            {
                CellId(host, meas, 1).Value = 11;
                CellId(host, meas, 2).Value = 22;
            }
            host.Scpi($"MMEMory:STORe:STATe \"{file}\"");
            host.Scpi("*RST");
            // After *RST, carrier index 2 gets 3. The load restores index 1 to 11 but leaves index
            // 2 at 3, because index 2 is not below the saved count of 2.
            foreach (string meas in new[] { "CEVM", "Modulation Analysis" }) CellId(host, meas, 2).Value = 3;
            host.Scpi($"MMEMory:LOAD:STATe \"{file}\"");
            foreach (string meas in new[] { "CEVM", "Modulation Analysis" })
            {
                Assert.Equal(11, CellId(host, meas, 1).Value);
                Assert.Equal(3, CellId(host, meas, 2).Value);
            }
            Assert.Equal(2, host.Get<IIntParameter>(Measurements.Interfaces.MultiCarrier.NameStringMultiCarrier.NumComponentCarriers).Value);
            // The load also brings back the preset's count of 2 and its first carrier bandwidth,
            // BW10.
            Assert.Equal(LteBWType.BW10, host.Get<IEnumParameterArray>("ModeDemodLTEBW")[0].Value);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LegacyStateIsConverted(bool withBandwidth)
        {
            var host = new Host();
            // Builds a legacy state as nested Hashtables under the LTEVSA key, with link type, a
            // single mirror spectrum value, a CEVM cell id and center frequency.
            var legacy = new Hashtable
            {
                ["DemodLTELinkType"] = LteLinkType.Uplink,
                [NameStringMeas.MirrorSpectrum] = SpectrumOrderType.Inverted,
                ["CEVM"] = new Hashtable { [LteAdvEvmNameStrings.LteAdvParamSet[0]] = new Hashtable { ["Cell ID"] = 42 } },
                [NameStringMeas.CenterFrequency] = 2.1e9,
            };
            if (withBandwidth) legacy["DemodLTEBW"] = LteBWType.BW5;
            // The scalar mirror spectrum must land in element 0 of the per-carrier array, under
            // LteAdvEvmCommon's enum type.
            host.App.RecallStateCore(host.App.DataDictionary, new Hashtable { ["LTEVSA"] = legacy });
            Assert.Equal(LteLinkType.Uplink, host.Get<IEnumParameter>("DemodLTELinkType").Value);
            Assert.Equal(LteAdvEvmCommon.SpectrumOrderType.Inverted, host.Get<IEnumParameterArray>("ModeDemodLTEMirrorSpectrumArray")[0].Value);
            // The outcome depends on DemodLTEBW. With it, BW5, cell id 42 and 2.1e9 are taken.
            // Without it, the values stay at BW20, 0 and 1e9. Link type and mirror spectrum are
            // converted in both cases.
            Assert.Equal(withBandwidth ? LteBWType.BW5 : LteBWType.BW20, host.Get<IEnumParameterArray>("ModeDemodLTEBW")[0].Value);
            Assert.Equal(withBandwidth ? 42 : 0, CellId(host, "CEVM", 0).Value);
            Assert.Equal(withBandwidth ? 2.1e9 : 1e9, host.Get<IFrequencyParameter>(NameStringMeas.CenterFrequency).Value);
        }
    }
}
