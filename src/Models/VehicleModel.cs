/*
 * Request body for adding or updating a vehicle, matching TB_Vehicle. CustomerID names the owner,
 * and tests leave ID at 0 to add.
 */
namespace AutoRepairSystem.Models
{
    public class VehicleModel
    {
        public int ID { get; set; }
        public int CustomerID { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Year { get; set; }
        public string EngineSize { get; set; }
        public string VIN { get; set; }
        public string Description { get; set; }
    }
}
