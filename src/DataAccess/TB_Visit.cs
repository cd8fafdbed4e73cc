/*
 * Row for one repair visit: who handled it, which vehicle, when, the work done, an optional next
 * appointment with a separate time text, and a Status text. The ForeignKey attribute makes
 * TB_File.VisitID the column that ties image rows to this visit's collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace AutoRepairSystem.DataAccess
{
    public class TB_Visit
    {
        public int ID { get; set; }
        public int CustomerID { get; set; }
        public int VehicleID { get; set; }
        public int UserID { get; set; }
        public DateTime Date { get; set; }
        public string Reason { get; set; }
        public string WorkPerformed { get; set; }
        public string Suggestion { get; set; }
        public string Note { get; set; }
        public DateTime? NextAppointment { get; set; }
        public string NextAppointmentTime { get; set; }
        public string Status { get; set; }

        [ForeignKey("VisitID")]
        public virtual ICollection<TB_File> TB_File { get; set; }
    }
}
