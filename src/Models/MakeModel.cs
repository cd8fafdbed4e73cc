/*
 * Request body and list item for a make and model entry, with its active flag.
 */
namespace AutoRepairSystem.Models
{
    public class MakeModel
    {
        public int ID { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public bool Active { get; set; }
    }
}
