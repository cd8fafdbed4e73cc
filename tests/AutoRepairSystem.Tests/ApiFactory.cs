/*
 * Test host and request helpers shared by every API test class. ConfigureWebHost points the
 * application at a new SQLite file. The static helpers go through the real HTTP endpoints to
 * create users, customers, vehicles and repairs and to read back their IDs, so each test builds
 * its own data. Json and Ids turn response bodies into a JsonElement and into arrays of the
 * camel-cased id field.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace AutoRepairSystem.Tests
{
    // The real Startup on a SQLite file of its own, run from src/ (its content root) as the README's start command runs it.
    public class ApiFactory : WebApplicationFactory<Startup>
    {
        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            // Relative paths used by the tests, such as wwwroot/images/... and ClientApp/dist/...,
            // resolve against the process's current directory, so it is moved to the content root.
            // The change is process-wide.
            Directory.SetCurrentDirectory(builder.GetSetting(WebHostDefaults.ContentRootKey));
            // A GUID file name gives each factory, and so each run of the shared collection, an
            // empty database that EnsureCreated then builds.
            string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            // This in-memory source is added after the application's own configuration sources, so
            // its connection string takes precedence.
            builder.ConfigureAppConfiguration(config => config.AddInMemoryCollection(
                new Dictionary<string, string> { ["ConnectionStrings:DBAutoRepairs"] = "Data Source=" + db }));
        }

        /// <summary>
        /// Awaits the request and parses whatever body came back, including the body of a 400, as a
        /// general JsonElement.
        /// </summary>
        public static async Task<JsonElement> Json(Task<HttpResponseMessage> request)
        {
            return await (await request).Content.ReadFromJsonAsync<JsonElement>();
        }

        /// <summary>
        /// Expects an array of objects with an integer id field; for example, [{"id":4},{"id":7}]
        /// gives [4, 7]. A body that is not an array throws.
        /// </summary>
        public static int[] Ids(JsonElement list)
        {
            return list.EnumerateArray().Select(x => x.GetProperty("id").GetInt32()).ToArray();
        }

        // Adds a user, a customer and one vehicle of that customer; answers { userId, customerId, vehicleId }.
        public static async Task<int[]> AddUserCustomerVehicle(HttpClient client, string name)
        {
            // The add response is not read; the ID is fetched by user name afterwards, so name
            // must not already be in use in the shared database.
            await client.PostAsJsonAsync("api/User/AddUpdateUser", new { userName = name, firstName = name, password = "pw" });
            int userId = (await Json(client.GetAsync("api/User/GetUserByUserName/" + name))).GetProperty("id").GetInt32();
            var customer = await Json(client.PostAsJsonAsync("api/Customer/AddUpdateCustomer", new { firstName = name, lastName = "Owner" }));
            int customerId = customer.GetProperty("customerId").GetInt32();
            await client.PostAsJsonAsync("api/Customer/AddUpdateVehicle", new { customerID = customerId, make = "Ford", model = "Focus" });
            // Index 0 is the customer's only vehicle, because the customer was created just above.
            int vehicleId = (await Json(client.GetAsync("api/Customer/GetVehicleList/" + customerId)))[0].GetProperty("id").GetInt32();
            return new[] { userId, customerId, vehicleId };
        }

        // Posts a repair as the front end does (multipart form), new or, given visitId, an update; answers the visit's ID.
        public static async Task<int> AddRepair(HttpClient client, int[] ids, DateTime date, DateTime? nextAppointment = null, int visitId = 0, params string[] files)
        {
            // Field names match RepairModel's properties so the form binds to it; an ID of 0 asks
            // for a new visit.
            var form = new MultipartFormDataContent
            {
                { new StringContent(visitId.ToString()), "ID" },
                { new StringContent(ids[0].ToString()), "UserID" },
                { new StringContent(ids[1].ToString()), "CustomerID" },
                { new StringContent(ids[2].ToString()), "VehicleID" },
                { new StringContent(date.ToString("s")), "Date" },
                { new StringContent("In-Progress"), "Status" }
            };
            // When null, NextAppointment is left out of the form rather than sent empty.
            if (nextAppointment != null)
                form.Add(new StringContent(nextAppointment.Value.ToString("s")), "NextAppointment");
            foreach (string file in files)
                form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes("photo " + file)), "FileList", file);

            var response = await client.PostAsync("api/Repair/AddUpdateRepair", form);
            Assert.Equal(visitId > 0 ? "Repair Information Successfully Updated!" : "New Repair Information Successfully Added!",
                await response.Content.ReadFromJsonAsync<string>());
            // A new visit's ID is taken as the highest ID in the vehicle's repair list. This holds
            // while visits receive increasing IDs and nothing else adds visits to this vehicle at
            // the same time.
            return visitId > 0 ? visitId : Ids(await Json(client.GetAsync("api/Repair/GetRepairList/" + ids[2]))).Max();
        }
    }
}
