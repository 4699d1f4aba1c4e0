/*
 * The view for an FDD LTE-Advanced application. On construction it registers import and export
 * data panels with the save/recall service, adjusts the recall panel, builds one view container
 * for each measurement the application exposes, and then connects VSA-based containers to the
 * display. Creating and connecting are two separate passes, so the connect pass only sees views
 * that the create pass has already registered. The frequency and mode-setup keys are sent to
 * LTE-Advanced panels through PanelBase.SetContext.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Application;
using Agilent.SA.Application.Controls;
using Agilent.SA.AppCommon;
using Agilent.SA.Measurements;
using Agilent.SA.Measurements.MonitorSpectrum;
using Agilent.SA.Measurements.LteAdvCommon;
using Agilent.SA.Measurements.Sem;
using Agilent.SA.Measurements.LteAdvEvm;
using Agilent.SA.Measurements.SpuriousEmission;
using Agilent.SA.Measurements.VSA.Display;

namespace Agilent.SA.FddLteAdv
{
	/// <summary>
	/// Application view of the FDD LTE-Advanced application.
	/// </summary>
	[System.ComponentModel.DesignerCategory("")]
	public class FddLteAdvApplicationView : Agilent.SA.Application.Controls.ApplicationView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

		/// <summary>
		/// Designer-only constructor: it sets layout but registers no panels and creates no
		/// measurement views.
		/// </summary>
		public FddLteAdvApplicationView()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

        /// <summary>
        /// Runs the setup steps in a fixed order: save/recall panels, then the recall panel, then
        /// view creation, then display connection.
        /// </summary>
        public FddLteAdvApplicationView(InstrumentStyle theStyle, FddLteAdvApplication theApp)
            : base(theStyle, theApp)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            ISaveRecallUI saveRecallUi = InstrumentServiceProvider.GetService<ISaveRecallService>() as ISaveRecallUI;
            // The import panel is registered as activation info, meaning a panel type plus its
            // constructor arguments (app, this view, the CEVM and EVM measurements). The export
            // panel below is instead built at once and added to the panel provider before it is
            // registered.
            SoftPanelActivationInfo activationMeasInfo = new SoftPanelActivationInfo(typeof(LteAdvImportDataPanelInfo),
            		new object[] { theApp, 
            						this,
            						theApp.CevmMeasurement,
									theApp.EvmMeasurement});
            saveRecallUi.Register(SaveRecallPanelType.Import, theApp.Name, activationMeasInfo);

            SoftPanel softPanel = new LteAdvExportDataPanelInfo(DataDictionary, this);
            PanelBase.AppPanelProvider.Add(softPanel);
            saveRecallUi.Register(SaveRecallPanelType.Export, theApp.Name, softPanel);

            // The recall panel is adjusted by hand here, because the registrations above do not
            // cover it.
            InitializeRecallSoftPanel();

            CreateMeasurementDisplay();
            // Must follow CreateMeasurementDisplay, because connecting walks the views that the
            // create step registered.
            ConnectMeasurementToDisplay();
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.SuspendLayout();
            this.Size = new System.Drawing.Size(800, 273);
            this.Name = "FddLteAdvApplicationView";
            this.ResumeLayout(false);

		}
		#endregion

        // CreateMeasurementDisplay
        // Instantiate specific measurement view and register them.
        // Don't display the current measurement here, leave that to 
        // Application.Restore.
        // Do _not_ connect the measurement to the display here;
        // that is a separate step.
        private void CreateMeasurementDisplay()
        {
            // Without an application there are no measurements to look up, so no views are built.
            if (Application == null)
            {
                return;
            }
            IMeasurement measurement;

            // The two activation infos differ only in the first flag, which is true only for the
            // monitor spectrum view.
            SoftPanelActivationInfo activationMeasInfo = LteAdvFreqPanelInfo.CreateActivationInfo(false, false);
            SoftPanelActivationInfo activationMonitorInfo = LteAdvFreqPanelInfo.CreateActivationInfo(true, false);
            
            // Each measurement is looked up by name, and a name the application does not provide
            // is skipped. The set of views therefore follows the application's measurements.
            measurement = Application.GetMeasurement("CHP");
            if (measurement != null)
            {
                AddView(measurement, typeof(Agilent.SA.Measurements.ChannelPower.LteAdvChpViewContainer), new object[] { measurement, this, activationMeasInfo });
            }

            measurement = Application.GetMeasurement("OBW");
            if (measurement != null)
            {
                // OBW, PST and WAV pass null constructor arguments, unlike the containers that
                // receive the measurement, this view and an activation info.
                AddView(measurement, typeof(Agilent.SA.Measurements.OccupiedBW.LteAdvObwViewContainer), null);
            }

            measurement = Application.GetMeasurement("ACP");
            if (measurement != null)
            {
                AddView(measurement, typeof(Agilent.SA.Measurements.Acpr.LteAdvFDDAcprViewContainer), new object[] { measurement, this, activationMeasInfo });
            }

            measurement = Application.GetMeasurement("PST");
            if (measurement != null)
            {
                AddView(measurement, typeof(Agilent.SA.Measurements.Ccdf.LteAdvCcdfViewContainer), null);
            }
            measurement = Application.GetMeasurement("SPUR");
            if (measurement != null)
            {
                AddView(measurement, typeof(McSpurViewContainer), new object[] { measurement, this, activationMeasInfo });
            }
            measurement = Application.GetMeasurement("SEM");
            if (measurement != null)
            {
                // SEM is the only container that is also told the measurement mode, here FDD.
                AddView(measurement, typeof(Agilent.SA.Measurements.Sem.LteAdvSemViewContainer), new object[] { measurement, this, MeasMode.Fdd, activationMeasInfo });
            }
            measurement = Application.GetMeasurement("MON");
            if (measurement != null)
            {
                AddView(measurement, typeof(Agilent.SA.Measurements.MonitorSpectrum.LteAdvMonitorSpecViewContainer), new object[] { measurement, this, activationMonitorInfo });
            }
            measurement = Application.GetMeasurement("WAV");
            if (measurement != null)
            {
                AddView(measurement, typeof(Agilent.SA.Measurements.Waveform.LteAdvWaveformViewContainer), null);
            }
            measurement = Application.GetMeasurement("PVT");
            if (measurement != null)
            {
                // PVT builds its own activation info with the same flags as activationMeasInfo.
                SoftPanelActivationInfo activationInfo = LteAdvFreqPanelInfo.CreateActivationInfo(false, false);
                AddView(measurement, typeof(Agilent.SA.Measurements.LtePvT.LteAdvPvTViewContainer), new object[]{measurement, this, activationInfo});
            }
            measurement = Application.GetMeasurement("Modulation Analysis");
            if (measurement != null)
            {
                // Modulation analysis is constructed directly and registered as an instance rather
                // than as a type plus arguments.
                LteAdvEvmViewContainer view = new LteAdvEvmViewContainer(measurement, this, activationMeasInfo);
                AddView(measurement, view);
            }
            measurement = Application.GetMeasurement("CEVM");
            if (measurement != null)
            {
                AddView(measurement, typeof(Agilent.SA.Measurements.LteAdvCevm.LteAdvCevmViewContainer), new object[]{measurement, this, activationMeasInfo});
            }
 
            // A current view chosen earlier by the base class is made active again once the views
            // exist.
            if (_currentMeasView != null)
            {
                ActiveMeasurementView = _currentMeasView;
            }
        }

        /// <summary>
        /// Connect measurements to display and display driver
        /// </summary>
        private void ConnectMeasurementToDisplay()
        {
            // Skipped when there is no application or no measurement collection.
            if (Application == null || Application.Measurements == null)
            {
                return;
            }
            IDictionaryEnumerator enumerator = _measurementViews.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Only containers of type VsaMeasViewContainerEx are connected; other view types
                // in the registry are left as they are.
                var viewContainer = enumerator.Value as VsaMeasViewContainerEx;
                if (viewContainer != null)
                {
                    viewContainer.ConnectMeasurementToDisplay(this);
                }
            }
        }

        // the Recall panel is not an IAppPanel, so do it by hand
        void InitializeRecallSoftPanel()
        {
            // The recall panel is fetched from the provider by type. If it is not present, nothing
            // changes.
            RecallPanel panel = PanelBase.AppPanelProvider[typeof(RecallPanel)] as RecallPanel;
            if (panel != null)
            {
                // Hides the trace update button and sets the panel's help context.
                panel.TraceUpdateButton.Visible = false;
                panel.HelpContext = 53000;
            }
        }
        

        protected override void ProcessFrequency()
        {
            // The frequency key opens the LTE-Advanced frequency panel with both flags false, the
            // same setting the measurement views use.
            SoftPanelActivationInfo activationInfo = LteAdvFreqPanelInfo.CreateActivationInfo(false,false);
            PanelBase.SetContext(activationInfo);
        }

        protected override void ProcessModeSetup()
        {
            // The mode setup key opens the LTE-Advanced mode setup panel, which needs no
            // constructor arguments.
            SoftPanelActivationInfo activationInfo = new SoftPanelActivationInfo(
                typeof(LteAdvModeSetupPanelInfo));
            PanelBase.SetContext(activationInfo);
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; everything else is left to the base
            // class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
