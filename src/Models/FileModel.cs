/*
 * One image as listed to clients: its row ID and its stored file name.
 */
namespace AutoRepairSystem.Models
{
    public class FileModel
    {
        public int ID { get; set; }
        public string ImagePath { get; set; }
    }
}
