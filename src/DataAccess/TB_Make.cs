/*
 * Catalog row pairing a make with a model, plus an Active flag.
 */
namespace AutoRepairSystem.DataAccess
{
    public class TB_Make
    {
        public int ID { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public bool Active { get; set; }
    }
}
