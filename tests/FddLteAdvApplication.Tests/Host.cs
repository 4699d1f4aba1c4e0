/*
 * Builds one FddLteAdvApplication per test the way the launcher does, after writing the instrument
 * facts it reads at start-up into static places: the log writer, the license product family, the
 * system application model, and the platform database defaults. It also sets a fresh data root for
 * each instance. These settings are process-wide, so the assembly attribute below turns off
 * parallel runs, and the settings must be written before the application is constructed. Tests
 * then reach parameters with Get, send SCPI through this Host's tree with Scpi, and read the Log
 * writer.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Agilent.SA.Application;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Utils;
using Agilent.SA.Utils.IO;
using Keysight.Ccl.Api.UI.Scpi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.SA.FddLteAdv.Tests
{
    /// <summary>Loads the application as xSA.exe does, on the instrument facts given.</summary>
    public class Host
    {
        public readonly FddLteAdvApplication App;
        public readonly ScpiTree Tree = new ScpiTree();
        public readonly StringWriter Log = new StringWriter();

        public Host(ProductFamilyEnum family = ProductFamilyEnum.XSeries, string meas = null, string model = "N9020B",
            bool arbitrarySampleRate = false, bool singleAttenuator = false, double freqMax = 26.5e9)
        {
            HostLog.Out = Log;
            LicenseUtil.InstrumentProductFamily = family;
            InstrumentServiceProvider.AddService<ISystemApplication>(new SystemApplication { Model = model });
            ApplicationBase.PlatformDatabaseDefaults["ArbitrarySampleRate"] = arbitrarySampleRate;
            ApplicationBase.PlatformDatabaseDefaults[VsaMeasurementSuper.PDB_SINGLE_ATTENUATOR] = singleAttenuator;
            ApplicationBase.PlatformDatabaseDefaults[VsaMeasurementSuper.PDB_FREQ_MAX] = freqMax;
            // A GUID-named folder under the temp path keeps each Host's saved and recalled files
            // apart from those of every other test.
            SaveRecallHelper.DataRoot = Path.Combine(Path.GetTempPath(), "FddLteAdvTests" + Guid.NewGuid().ToString("N"));
            App = new FddLteAdvApplication();
            // The requested measurement goes to Initialize, and null leaves the choice to the
            // application. BuildScpi then registers commands into this Host's tree, which Scpi
            // executes.
            App.Initialize(new ApplicationInfo(), meas);
            App.BuildScpi(Tree);
        }

        public T Get<T>(string name) where T : class => App.DataDictionary.SafeGet<T>(name);

        public string Scpi(string line) => Tree.Execute(line);

        /// <summary>Writes a file into the application's data directory.</summary>
        public string DataFile(string folder, string name)
        {
            // The file goes into the named subfolder of the application's default data directory,
            // and the folder is created if it is missing. Its content, "setup", is the 5 bytes
            // that the recall log reports.
            string path = Path.Combine(SaveRecallHelper.GetDataDefaultDirectory(App.ScpiName), folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "setup");
            return path;
        }

        /// <summary>Runs the action, answering each dialog it shows; returns the texts of the dialogs.</summary>
        public static string[] AnswerDialogs(DialogResult answer, Action action)
        {
            var texts = new System.Collections.Generic.List<string>();
            // A WinForms timer ticks every 50 ms on this thread's message loop, so it fires only
            // while the action pumps messages, as a modal dialog does.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // OpenForms is copied to a list first, because answering a dialog can change
                    // the collection.
                    foreach (Form dialog in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                    {
                        // Message box text is read from the non-public msgbox_text field when the
                        // form has one, with the form's title as the fallback. Setting
                        // DialogResult closes a modal form with that answer.
                        texts.Add(dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dialog) as string ?? dialog.Text);
                        dialog.DialogResult = answer;
                    }
                };
                timer.Start();
                action();
            }
            return texts.ToArray();
        }
    }
}
