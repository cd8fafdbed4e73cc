/*
 * Request body for listing the visits with a given Status on one Date.
 */
using System;

namespace AutoRepairSystem.Models
{
    public class StatusModel
    {
        public string Status { get; set; }
        public DateTime Date { get; set; }
    }
}
