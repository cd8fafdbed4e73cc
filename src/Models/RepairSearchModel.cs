/*
 * One search row per vehicle, combining the owner's ID, full name and phone with the vehicle's
 * details. Tests expect rows ordered by CustomerFullName, which joins first and last name with a
 * space.
 */
namespace AutoRepairSystem.Models
{
    public class RepairSearchModel
    {
        public int CustomerID { get; set; }
        public int VehicleID { get; set; }
        public string CustomerFullName { get; set; }
        public string Phone { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Year { get; set; }
        public string EngineSize { get; set; }
        public string VIN { get; set; }
        public string Description { get; set; }
    }
}
