/*
 * Date-range filter for one vehicle's visits. Tests count the whole DateTo day as part of the
 * range.
 */
using System;

namespace AutoRepairSystem.Models
{
    public class RepairDateModel
    {
        public int VehicleID { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
    }
}
