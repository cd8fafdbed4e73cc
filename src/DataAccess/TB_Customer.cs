/*
 * Database row for a customer: name parts, phone and address. Vehicles, visits and files refer
 * back to it only through plain integer CustomerID columns.
 */
namespace AutoRepairSystem.DataAccess
{
    public class TB_Customer
    {
        public int ID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
    }
}
