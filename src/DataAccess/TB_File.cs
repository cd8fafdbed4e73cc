/*
 * Row for one stored image, tied to both a customer and a visit.
 */
namespace AutoRepairSystem.DataAccess
{
    public class TB_File
    {
        public int ID { get; set; }
        public int CustomerID { get; set; }
        public int VisitID { get; set; }
        public string ImagePath { get; set; }
    }
}
