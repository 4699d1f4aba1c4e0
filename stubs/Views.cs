// Stand-in for xSA.exe's display framework (application view, measurement view containers, soft panels):
// plain WinForms controls written from the application's call sites, not the instrument maker's code.
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Agilent.SA.Application.Controls;
using Agilent.SA.Data;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.VSA.Display;
using Agilent.SA.Measurements.LteAdvCommon;

namespace Agilent.SA.Application.Controls
{
    public class InstrumentStyle { }

    public class SoftPanel
    {
        public int HelpContext { get; set; }
    }

    public class RecallPanel : SoftPanel
    {
        public Button TraceUpdateButton { get; } = new Button { Text = "Update Trace" };
    }

    public class SoftPanelActivationInfo
    {
        public SoftPanelActivationInfo(Type panelType, object[] arguments = null) { PanelType = panelType; }
        public Type PanelType { get; }
    }

    public class AppPanelProvider
    {
        private readonly System.Collections.Generic.List<SoftPanel> _panels = new System.Collections.Generic.List<SoftPanel> { new RecallPanel() };
        public void Add(SoftPanel panel) => _panels.Add(panel);
        public SoftPanel this[Type type] => _panels.FirstOrDefault(p => p.GetType() == type);
    }

    public static class PanelBase
    {
        public static AppPanelProvider AppPanelProvider { get; } = new AppPanelProvider();

        /// <summary>The panel that a front-panel key opened last.</summary>
        public static SoftPanelActivationInfo Context { get; private set; }

        public static void SetContext(SoftPanelActivationInfo activationInfo)
        {
            Context = activationInfo;
            HostLog.Write("Panel opened: " + activationInfo.PanelType.Name);
        }
    }

    /// <summary>A measurement's display area; here it only names its measurement.</summary>
    public class MeasViewContainer : UserControl
    {
        private readonly Label _label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(FontFamily.GenericSansSerif, 16) };
        private IMeasurement _measurement;

        public MeasViewContainer() { Controls.Add(_label); }

        public IMeasurement Measurement
        {
            get => _measurement;
            set { _measurement = value; _label.Text = value.Name + " (" + GetType().Name + ")"; }
        }
    }

    public class ApplicationView : UserControl
    {
        protected Hashtable _measurementViews = new Hashtable();
        protected MeasViewContainer _currentMeasView;
        private MeasViewContainer _active;

        public ApplicationView() { }

        public ApplicationView(InstrumentStyle style, IApplication application)
        {
            Application = application;
            DataDictionary = application.DataDictionary;
            application.MeasurementSwappedEvent += (s, e) => ActiveMeasurementView = (MeasViewContainer)_measurementViews[application.CurrentMeasurement];
        }

        public IApplication Application { get; }
        public IDataDictionary DataDictionary { get; }

        public MeasViewContainer ActiveMeasurementView
        {
            get => _active;
            set
            {
                _active = value;
                foreach (MeasViewContainer view in _measurementViews.Values) view.Visible = view == value;
            }
        }

        protected void AddView(IMeasurement measurement, Type viewType, object[] arguments) =>
            AddView(measurement, (MeasViewContainer)Activator.CreateInstance(viewType, arguments ?? new object[0]));

        protected void AddView(IMeasurement measurement, MeasViewContainer view)
        {
            view.Measurement = measurement;
            view.Dock = DockStyle.Fill;
            view.Visible = false;
            Controls.Add(view);
            _measurementViews[measurement] = view;
            if (measurement == Application.CurrentMeasurement) _currentMeasView = view;
        }

        /// <summary>A front-panel hardkey: "Freq" or "Mode Setup".</summary>
        public void PressHardkey(string key)
        {
            if (key.Equals("Freq", StringComparison.OrdinalIgnoreCase)) ProcessFrequency();
            else if (key.Equals("Mode Setup", StringComparison.OrdinalIgnoreCase)) ProcessModeSetup();
            else throw new ArgumentException("No hardkey named " + key);
        }

        protected virtual void ProcessFrequency() { }
        protected virtual void ProcessModeSetup() { }
    }
}

namespace Agilent.SA.Measurements.VSA.Display
{
    public class VsaMeasViewContainerEx : MeasViewContainer
    {
        public bool Connected { get; private set; }
        public void ConnectMeasurementToDisplay(ApplicationView view) => Connected = true;
    }
}

namespace Agilent.SA.Measurements.ChannelPower
{
    public class LteAdvChpViewContainer : VsaMeasViewContainerEx { public LteAdvChpViewContainer(IMeasurement m, ApplicationView v, SoftPanelActivationInfo a) { } }
}

namespace Agilent.SA.Measurements.OccupiedBW
{
    public class LteAdvObwViewContainer : VsaMeasViewContainerEx { }
}

namespace Agilent.SA.Measurements.Acpr
{
    public class LteAdvFDDAcprViewContainer : VsaMeasViewContainerEx { public LteAdvFDDAcprViewContainer(IMeasurement m, ApplicationView v, SoftPanelActivationInfo a) { } }
}

namespace Agilent.SA.Measurements.Ccdf
{
    public class LteAdvCcdfViewContainer : VsaMeasViewContainerEx { }
}

namespace Agilent.SA.Measurements.SpuriousEmission
{
    public class McSpurViewContainer : VsaMeasViewContainerEx { public McSpurViewContainer(IMeasurement m, ApplicationView v, SoftPanelActivationInfo a) { } }
}

namespace Agilent.SA.Measurements.Sem
{
    public class LteAdvSemViewContainer : VsaMeasViewContainerEx { public LteAdvSemViewContainer(IMeasurement m, ApplicationView v, MeasMode mode, SoftPanelActivationInfo a) { } }
}

namespace Agilent.SA.Measurements.MonitorSpectrum
{
    public class LteAdvMonitorSpecViewContainer : VsaMeasViewContainerEx { public LteAdvMonitorSpecViewContainer(IMeasurement m, ApplicationView v, SoftPanelActivationInfo a) { } }
}

namespace Agilent.SA.Measurements.Waveform
{
    public class LteAdvWaveformViewContainer : VsaMeasViewContainerEx { }
}

namespace Agilent.SA.Measurements.LtePvT
{
    public class LteAdvPvTViewContainer : VsaMeasViewContainerEx { public LteAdvPvTViewContainer(IMeasurement m, ApplicationView v, SoftPanelActivationInfo a) { } }
}

namespace Agilent.SA.Measurements.LteAdvEvm
{
    public class LteAdvEvmViewContainer : VsaMeasViewContainerEx { public LteAdvEvmViewContainer(IMeasurement m, ApplicationView v, SoftPanelActivationInfo a) { } }
}

namespace Agilent.SA.Measurements.LteAdvCevm
{
    public class LteAdvCevmViewContainer : VsaMeasViewContainerEx { public LteAdvCevmViewContainer(IMeasurement m, ApplicationView v, SoftPanelActivationInfo a) { } }
}
