/*
 * Entity Framework Core context with one set per table. Startup registers it on SQLite and creates
 * the schema at start-up, and controllers receive it through injection.
 */
using Microsoft.EntityFrameworkCore;

namespace AutoRepairSystem.DataAccess
{
    public class DBAutoRepairsContext : DbContext
    {
        public DBAutoRepairsContext(DbContextOptions<DBAutoRepairsContext> options)
            : base(options)
        {
        }

        public virtual DbSet<TB_Customer> TB_Customer { get; set; }
        public virtual DbSet<TB_Vehicle> TB_Vehicle { get; set; }
        public virtual DbSet<TB_Visit> TB_Visit { get; set; }
        public virtual DbSet<TB_File> TB_File { get; set; }
        public virtual DbSet<TB_User> TB_User { get; set; }
        public virtual DbSet<TB_Make> TB_Make { get; set; }
    }
}
