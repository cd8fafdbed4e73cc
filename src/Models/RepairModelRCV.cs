/*
 * Visit data with the user's UserName added to the TB_Visit fields. The repair and dashboard lists
 * in the tests carry a userName field of this kind. Date is non-nullable here, unlike RepairModel.
 */
using System;

namespace AutoRepairSystem.Models
{
    public class RepairModelRCV
    {
        public int ID { get; set; }
        public int CustomerID { get; set; }
        public int VehicleID { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
        public DateTime Date { get; set; }
        public string Reason { get; set; }
        public string WorkPerformed { get; set; }
        public string Suggestion { get; set; }
        public string Note { get; set; }
        public DateTime? NextAppointment { get; set; }
        public string NextAppointmentTime { get; set; }
        public string Status { get; set; }
    }
}
