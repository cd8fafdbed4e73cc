/*
 * Row for a user account that can log in. Tests expect Password to be stored in a form other than
 * the text that was sent.
 */
namespace AutoRepairSystem.DataAccess
{
    public class TB_User
    {
        public int ID { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
