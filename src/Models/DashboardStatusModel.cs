/*
 * Request body naming a visit and the status to set on it.
 */
namespace AutoRepairSystem.Models
{
    public class DashboardStatusModel
    {
        public int VisitId { get; set; }
        public string Status { get; set; }
    }
}
