using System;
using System.Linq;

using PhoneHost;
using Plugin.BLE;
using Xunit;

namespace DorviRen.Tests
{
    /// <summary>
    /// SP323 and SP341 thermometers and the SP597 thermo-hygrometer.
    /// </summary>
    public class ThermometerTests
    {
        [Fact]
        public void Sp597LoggerDownloadMakesAReportOfTemperatureAndHumidity()
        {
            SimulatedDevice device = Instruments.Start("SP597-900", "FW:1.00-LOG");
            FakeLogger logger = new FakeLogger(device, "L:2 D:2026/12/13 T:10/00/00 I:00/01/00 B:5000 x");
            logger.asData = new[] { "0:20.0,40.0 1:21.0,45.0" };
            Instruments.Live(device, "25.0,50.0");
            Instruments.Connect(0);
            Instruments.Tab("Logger");
            Instruments.Tap("Download Log & Create Report");
            ReadingModel reading = Instruments.Report();
            Assert.Equal(2, reading.subReadings.Count);
        }
    }
}
