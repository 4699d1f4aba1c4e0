using Agilent.SA.Application;
using Agilent.SA.Types;

namespace Agilent.SA.FddLteAdv
{
    public partial class FddLteAdvApplication
    {
        /// <summary>
        /// Creates the application's own state through the state factory, registered in the DataDictionary.
        /// </summary>
        /// <param name="sfm">State factory manager of this application</param>
        private void InitializeComponent(StateFactoryManager sfm)
        {
            m_calcDataCompPeak = sfm.Create<CalcDataCompPeak>();
            m_calcClimitsFail = sfm.Create<CalcClimitsFail>();
            m_radioDevice = sfm.CreateEnumParameter("Radio Device", RadioDevice.Bts, "[:SENSe]:RADio:DEVice");
            m_extGainValueSelect = sfm.CreateEnumParameter("External Gain Select", ExtGain.Bts);
            m_dataSource = sfm.CreateEnumParameter("Data Source", DataSourceSoapp.Instrument, "[:SENSe]:FEED:DATA");
        }
    }
}
