// Host example: does xSA.exe's part for the FDD LTE-Advanced application and no more. Instrument facts come from
// the command line (name=value); lines from standard input are SCPI, or front-panel actions:
//   KEY <Freq|Mode Setup>   MEAS <name>   PARAM [<measurement>/]<name>[=<value>] (nested names and array indexes
//   split by /)   DIALOG <OK|Cancel> (answers the dialog that a command waits in)
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.FddLteAdv;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Interfaces;
using Agilent.SA.Measurements.VSA;
using Agilent.SA.Utils;
using Agilent.SA.Utils.IO;
using Keysight.Ccl.Api.UI.Scpi;

static class Program
{
    /// <summary>
    /// Windows Forms needs a single-threaded apartment. The form, both timers, every command and
    /// any modal dialog a command opens all run on this one thread.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        // Each argument is split at its first '=' only, and its name is lower-cased, so
        // "Model=N9020B" gives the key "model". An argument without '=' or a repeated name throws
        // before anything starts.
        var facts = args.Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0].ToLowerInvariant(), a => a[1]);
        // Keys were lowered and the lookup is case-sensitive, so every name passed here must be
        // lower-case. A missing fact gives the second argument.
        string Fact(string name, string ordinary) => facts.TryGetValue(name, out string value) ? value : ordinary;
        LicenseUtil.InstrumentProductFamily = (ProductFamilyEnum)Enum.Parse(typeof(ProductFamilyEnum), Fact("family", "XSeries"), true);
        InstrumentServiceProvider.AddService<ISystemApplication>(new SystemApplication { Model = Fact("model", "N9020B") });
        SaveRecallHelper.DataRoot = Fact("data", SaveRecallHelper.DataRoot);
        // These entries must be written before the application is constructed below, because the
        // ApplicationBase constructor copies this table into its own data dictionary.
        Hashtable platform = ApplicationBase.PlatformDatabaseDefaults;
        platform["LOCanSweep"] = bool.Parse(Fact("locansweep", "true"));
        platform["ArbitrarySampleRate"] = bool.Parse(Fact("arbrate", "false"));
        platform[VsaMeasurementSuper.PDB_SINGLE_ATTENUATOR] = bool.Parse(Fact("singleatten", "false"));
        // The invariant culture reads "26.5e9" and decimal points the same whatever the machine's
        // locale.
        platform[VsaMeasurementSuper.PDB_FREQ_MIN] = double.Parse(Fact("freqmin", "2"), CultureInfo.InvariantCulture);
        platform[VsaMeasurementSuper.PDB_FREQ_MAX] = double.Parse(Fact("freqmax", "26.5e9"), CultureInfo.InvariantCulture);

        var app = new FddLteAdvApplication();
        // Without a meas fact this passes null, which matches no measurement name.
        app.Initialize(new ApplicationInfo(), Fact("meas", null));
        var tree = new ScpiTree();
        // The tree is built after Initialize, so the SCPI headers registered while parameters were
        // created are already in it.
        app.BuildScpi(tree);
        var view = new FddLteAdvApplicationView(new InstrumentStyle(), app) { Dock = DockStyle.Fill };
        var form = new Form { Text = "xSA - " + app.Name, ClientSize = new Size(800, 300) };
        form.Controls.Add(view);
        Console.WriteLine("Measurements: " + string.Join(" ", ((IApplication)app).Measurements.Select(m => m.Name)) + "; current " + app.CurrentMeasurement.Name);
        app.IsSelected = true;
        app.Start();

        var lines = new ConcurrentQueue<string>();
        bool ended = false, busy = false;
        // Console.ReadLine blocks, so a background thread moves input into the queue and sets
        // ended at end of input. Being a background thread, it never keeps the process alive.
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Enqueue(l); ended = true; }) { IsBackground = true }.Start();
        // A second timer answers a dialog while a command waits in it (a timer does not tick inside its own handler).
        foreach (bool answers in new[] { false, true })
        {
            var timer = new System.Windows.Forms.Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                // Peeking leaves the line queued until the timer meant for it takes it. With the
                // queue empty, input ended and no command running, the form closes and the run
                // ends.
                if (!lines.TryPeek(out string line))
                {
                    if (ended && !busy) form.Close();
                    return;
                }
                // The first timer takes a line only while busy is false; the second only while
                // busy is true and the line starts with DIALOG. For example, a command opens a
                // modal dialog and busy stays true, so the first timer waits while the second
                // takes "DIALOG OK". Any other line waits until the command returns.
                if (busy != answers || (answers && !line.StartsWith("DIALOG ", StringComparison.OrdinalIgnoreCase))) return;
                lines.TryDequeue(out line);
                Console.WriteLine("> " + line);
                busy = true;
                try
                {
                    Execute(app, view, tree, form, line.Trim());
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ERR " + ex.Message);
                }
                // The first timer clears busy here. The second leaves it true, because the command
                // that opened the dialog is still running beneath it.
                busy = answers;
            };
            timer.Start();
        }
        // Stop and Dispose run here, so closing the window by hand also ends the application.
        form.FormClosed += (s, e) =>
        {
            app.Stop();
            app.Dispose();
            Console.WriteLine("Closed");
        };
        Application.Run(form);
    }

    /// <summary>
    /// Runs one trimmed line; a first word that is none of the four actions sends the whole line to
    /// the SCPI tree.
    /// </summary>
    static void Execute(FddLteAdvApplication app, FddLteAdvApplicationView view, ScpiTree tree, Form form, string line)
    {
        // For example, "param Center Freq=1 GHz" gives the word "PARAM" and the rest "Center
        // Freq=1 GHz".
        string word = line.Split(' ')[0].ToUpperInvariant(), rest = line.Substring(word.Length).Trim();
        if (word == "KEY") view.PressHardkey(rest);
        else if (word == "DIALOG")
        {
            // The first open form other than the main window is taken as the dialog.
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form) ?? throw new InvalidOperationException("No dialog open");
            Console.WriteLine("Dialog '" + dialog.Text + "' answered " + rest);
            // Setting DialogResult closes a form shown with ShowDialog, which returns control to
            // the command waiting in it.
            dialog.DialogResult = (DialogResult)Enum.Parse(typeof(DialogResult), rest, true);
        }
        else if (word == "MEAS")
        {
            app.SelectMeasurement(rest);
            Console.WriteLine("Measurement: " + app.CurrentMeasurement.Name + ", shown: " + view.ActiveMeasurementView.Measurement.Name);
        }
        else if (word == "PARAM")
        {
            // Only the first '=' splits, so the value may itself contain '='.
            string[] parts = rest.Split(new[] { '=' }, 2);
            object entry = app.DataDictionary;
            // Each name is looked up in the current dictionary. At the top level, an unknown name
            // falls back to the measurement of that name; inside an array, the name is a
            // zero-based index. A name that resolves to nothing leaves null, which fails at the
            // next name or at the check below.
            foreach (string name in parts[0].Split('/'))
                entry = entry is Agilent.SA.Data.IDataDictionary d ? d[name] ?? (d == app.DataDictionary ? app.GetMeasurement(name)?.DataDictionary : null)
                    : ((IParameterArray)entry).Element(int.Parse(name));
            var parameter = entry as IParameter ?? throw new ArgumentException("No parameter named " + parts[0]);
            // The value goes in as text, so it is parsed and checked as a SCPI entry would be.
            if (parts.Length > 1) parameter.Text = parts[1];
            // For an enum parameter, this lists the members currently not enabled.
            string off = parameter is IEnumParameter e
                ? string.Join(" ", Enum.GetValues(e.Value.GetType()).Cast<Enum>().Where(m => !e.GetEnumMemberInfo(m).Enabled))
                : string.Empty;
            Console.WriteLine(parameter + (parameter.Enabled ? "" : " (disabled)") + (off.Length > 0 ? " (not available: " + off + ")" : ""));
        }
        else
        {
            // A null answer, as a set command gives, prints nothing.
            string answer = tree.Execute(line);
            if (answer != null) Console.WriteLine(answer);
        }
    }
}
