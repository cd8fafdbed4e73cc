using System;

namespace AutoRepairSystem
{
    /// <summary>
    /// Items answered at /WeatherForecast. The tests expect five of them.
    /// </summary>
    public class WeatherForecast
    {
        public DateTime Date { get; set; }

        public int TemperatureC { get; set; }

        public string Summary { get; set; }
    }
}
