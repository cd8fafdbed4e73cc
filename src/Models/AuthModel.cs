/*
 * Login request and answer: user name and password go in, and the user ID and full name come out.
 */
namespace AutoRepairSystem.Models
{
    public class AuthModel
    {
        public int UserID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string FullName { get; set; }
    }
}
