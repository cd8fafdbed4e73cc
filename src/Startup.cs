/*
 * Wires the application. ConfigureServices registers controllers and the SQLite-backed context.
 * Configure then creates the database if it is absent and sets up static files, routing and
 * controller endpoints, in that order.
 */
using AutoRepairSystem.DataAccess;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace AutoRepairSystem
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllers();
            // The connection string is read under the name DBAutoRepairs; the tests override it
            // with a temporary file.
            services.AddDbContext<DBAutoRepairsContext>(options =>
                options.UseSqlite(Configuration.GetConnectionString("DBAutoRepairs")));
        }

        public void Configure(IApplicationBuilder app)
        {
            // The context is registered as scoped, so a temporary scope supplies one and disposes
            // of it after use. EnsureCreated builds the tables only when the database does not
            // exist yet; it does not alter an existing schema.
            using (var scope = app.ApplicationServices.CreateScope())
            {
                scope.ServiceProvider.GetRequiredService<DBAutoRepairsContext>().Database.EnsureCreated();
            }

            // Placed before routing so that files under wwwroot, such as images/<name>, are served
            // without reaching a controller.
            app.UseStaticFiles();

            app.UseRouting();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });
        }
    }
}
