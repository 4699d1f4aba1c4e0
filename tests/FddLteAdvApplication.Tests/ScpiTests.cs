/*
 * Drives the application's SCPI tree through Host.Scpi and checks the answers against parameters
 * in the data dictionary, against errors thrown for bad headers or paths, and against lines in the
 * captured log. It covers sub-block queries, mask and setup file recall limited to their data
 * folders, and the power, carrier preset, limit and radio commands.
 */
using System;
using Agilent.SA.Application;
using Agilent.SA.Interfaces;
using Agilent.SA.Measurements.Interfaces.MultiCarrier;
using Agilent.SA.Measurements.LteAdvCommon;
using Agilent.SA.Utils.LteAdv;
using Keysight.Ccl.Api.UI.Scpi;
using Xunit;

namespace Agilent.SA.FddLteAdv.Tests
{
    public class ScpiTests
    {
        [Fact]
        public void SubBlockQueriesAnswerSubBlockN()
        {
            var host = new Host();
            // Sub-block 2 bandwidth is set to 15e6 while sub-block 1 keeps 20e6. A missing suffix
            // means 1, and the short, lower-case and SENSe-prefixed forms are all accepted. Only
            // sub-blocks 1 and 2 exist, so 3 throws.
            host.Get<IFrequencyParameterArray>(NameStringApp.SubBlockBandWidthArray)[1].Value = 15e6;
            host.Get<IFrequencyParameterArray>(NameStringApp.SubBlockCenterFreqArray)[0].Value = 2.1e9;
            host.Get<IFrequencyParameter>(NameStringApp.SubBlockGap).Value = 5e6;
            Assert.Equal("15000000", host.Scpi("CCARrier:SBLock2:BWIDth?"));
            Assert.Equal("20000000", host.Scpi(":SENSe:CCAR:SBL1:BWID?"));
            Assert.Equal("2100000000", host.Scpi("ccar:sbl:cent?"));
            Assert.Equal("5000000", host.Scpi("CCARrier:SBLock2:GAP?"));
            Assert.Throws<ScpiException>(() => host.Scpi("CCARrier:SBLock3:BWIDth?"));
        }

        [Fact]
        public void MaskIsRecalledFromTheMasksFolderOnly()
        {
            var host = new Host();
            string mask = host.DataFile("masks", "a.mask");
            // A bare name resolves inside the masks folder. A relative path that leaves the folder
            // is refused with ArgumentException even though the file exists, and a missing file
            // throws FileNotFoundException. Only the first call may log.
            host.Scpi("MMEMory:LOAD:MASK \"a.mask\"");
            Assert.Contains("Mask file recalled: " + mask, host.Log.ToString());
            host.DataFile("evmsetup", "b.mask");
            Assert.Throws<ArgumentException>(() => host.Scpi("MMEM:LOAD:MASK \"../evmsetup/b.mask\""));
            Assert.Throws<System.IO.FileNotFoundException>(() => host.Scpi("MMEM:LOAD:MASK \"c.mask\""));
            Assert.Single(host.Log.ToString().Split('\n'), l => l.StartsWith("Mask file recalled"));
        }

        /// <summary>
        /// Rows give the command, whether the application is selected, and the carrier number the
        /// log should name. SETup CC2 targets carrier 2, while EVMSetup, SSS and VSAS carry no
        /// carrier and name Bwcc.
        /// </summary>
        [Theory]
        [InlineData("MMEMory:LOAD:SETup CC2,\"s.setx\"", true, 2)]
        [InlineData("MMEMory:LOAD:EVMSetup \"s.setx\"", false, (int)LteAdvExtendedCarrier.Bwcc)]
        [InlineData("MMEM:LOAD:SSS \"s.setx\"", true, (int)LteAdvExtendedCarrier.Bwcc)]
        [InlineData("MMEM:LOAD:VSAS \"s.setx\"", true, (int)LteAdvExtendedCarrier.Bwcc)]
        public void SetupIsRecalledIntoBothDemodulationMeasurements(string command, bool selected, int carrier)
        {
            var host = new Host();
            string setup = host.DataFile("evmsetup", "s.setx");
            host.Get<IIntParameter>(NameStringMultiCarrier.NumComponentCarriers).Value = 3;
            host.App.IsSelected = selected;
            host.Scpi(command);
            // The expected log shows the application stopping, then both CEVM and Modulation
            // Analysis reporting the 5-byte file for that carrier of 3. The application starts
            // again only if it was selected.
            string recalled = $": setup {setup} (5 bytes) recalled for carrier {carrier} of 3";
            string started = selected ? "LTEADVFDD started\n" : string.Empty;
            // Carriage returns are removed so the comparison holds whatever NewLine the log writer
            // uses.
            Assert.Equal($"LTEADVFDD stopped\nCEVM{recalled}\nModulation Analysis{recalled}\n{started}", host.Log.ToString().Replace("\r", ""));
        }

        [Fact]
        public void SetupNameOutsideTheFolderIsRefused()
        {
            var host = new Host();
            host.DataFile("masks", "s.setx");
            // A path that escapes the setup folder is refused, and CC7 is rejected as a SCPI
            // error; neither call may log a recall.
            Assert.Throws<ArgumentException>(() => host.Scpi("MMEMory:LOAD:SETup CC0,\"../masks/s.setx\""));
            Assert.Throws<ScpiException>(() => host.Scpi("MMEMory:LOAD:SETup CC7,\"s.setx\""));
            Assert.DoesNotContain("recalled", host.Log.ToString());
        }

        [Fact]
        public void ApplicationCommandsSetAndQueryTheirParameters()
        {
            var host = new Host();
            var carrier1 = host.Get<Data.IDataDictionary>(LteAdvNameStrings.LteAdvPowerMeasParamSet[0]);
            // Carrier 1's CHP integration bandwidth starts at 5e6. The test expects a 30 MHz write
            // to store 2e7 and a 50 kHz write to read back as 100000. BWIDth and BANDwidth are
            // interchangeable.
            Assert.Equal("5000000", host.Scpi("CHPower:BANDwidth:INTegration?"));
            host.Scpi(":SENSe:CHP:BWID:INT 30 MHz");
            Assert.Equal(2e7, carrier1.SafeGet<IFrequencyParameter>("CHP Integration BW").Value);
            host.Scpi("CHP:BAND:INT 50 kHz");
            Assert.Equal("100000", host.Scpi("SENS:CHPower:BWIDth:INTegration?"));

            // BANDwidth2 writes index 1 of the SEM array, while the query without a suffix still
            // answers 4515000 after that write.
            host.Scpi("SEMask:BANDwidth2:INTegration 7e6");
            Assert.Equal(7e6, carrier1.SafeGet<IFrequencyParameterArray>("SEM Integration BW")[1].Value);
            Assert.Equal("7000000", host.Scpi("SEM:BWID2:INT?"));
            Assert.Equal("4515000", host.Scpi("SEM:BWID:INT?"));

            // Here the CCARrier3 suffix writes the power set at index 3, whereas SEM BANDwidth2
            // above writes index 1.
            host.Scpi("CCARrier3:CHPower:BANDwidth:INTegration 3 MHz");
            Assert.Equal(3e6, host.Get<Data.IDataDictionary>(LteAdvNameStrings.LteAdvPowerMeasParamSet[3]).SafeGet<IFrequencyParameter>("CHP Integration BW").Value);

            // FDD15MHZ20MHZ gives two carriers of BW15 and BW20. CAT_M1 throws
            // InvalidOperationException, consistent with its disabled preset entry.
            host.Scpi("CCARrier:CONFig:PRESet FDD15MHZ20MHZ");
            Assert.Equal(2, host.Get<IIntParameter>(NameStringMultiCarrier.NumComponentCarriers).Value);
            Assert.Equal(LteBWType.BW15, host.Get<IEnumParameterArray>("ModeDemodLTEBW")[0].Value);
            Assert.Equal(LteBWType.BW20, host.Get<IEnumParameterArray>("ModeDemodLTEBW")[1].Value);
            Assert.Throws<InvalidOperationException>(() => host.Scpi("CCAR:CONF:PRES CAT_M1"));

            // CLIMits:FAIL can be queried but writing it throws ScpiException. The radio device
            // reads back MS, and the data feed reports INSTRUMENT.
            Assert.Equal("0", host.Scpi("CALCulate:CLIMits:FAIL?"));
            Assert.Throws<ScpiException>(() => host.Scpi("CALCulate:CLIMits:FAIL 1"));
            host.Scpi("RADio:DEVice MS");
            Assert.Equal("MS", host.Scpi("RAD:DEV?"));
            Assert.Equal("INSTRUMENT", host.Scpi("FEED:DATA?"));
        }
    }
}
