/*
 * End-to-end tests of the customer endpoints through the shared host. They cover adding and
 * updating customers, deleting a customer or a vehicle together with what depends on it, and the
 * per-vehicle repair search list. Data persists across tests in the collection, so each test works
 * under names of its own.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Xunit;
using static AutoRepairSystem.Tests.ApiFactory;

namespace AutoRepairSystem.Tests
{
    /// <summary>
    /// Joins the Api collection, so it shares one ApiFactory and does not run in parallel with the
    /// other classes in that collection.
    /// </summary>
    [Collection("Api")]
    public class CustomerTests
    {
        private readonly HttpClient _client;

        public CustomerTests(ApiFactory factory)
        {
            // The client talks to the in-memory test server, so relative URIs such as
            // api/Customer/... need no host.
            _client = factory.CreateClient();
        }

        [Fact]
        public async Task Customers_AreAddedUpdatedListedAndDeletedWithVehicles()
        {
            var added = await Json(_client.PostAsJsonAsync("api/Customer/AddUpdateCustomer", new { firstName = "Ada", lastName = "King", phone = "1" }));
            // Adding a customer answers an object with a retValue message and the new customerId.
            Assert.Equal("New User Successfully Added!", added.GetProperty("retValue").GetString());
            int ada = added.GetProperty("customerId").GetInt32();
            int[] ids = await AddUserCustomerVehicle(_client, "custom");

            // Sending the existing id turns the same call into an update. The ID must stay the
            // same while phone changes from 1 to 2.
            var updated = await Json(_client.PostAsJsonAsync("api/Customer/AddUpdateCustomer", new { id = ada, firstName = "Ada", lastName = "King", phone = "2" }));
            Assert.Equal(ada, updated.GetProperty("customerId").GetInt32());
            var customers = await Json(_client.GetAsync("api/Customer/GetAllCustomers"));
            Assert.Contains(ids[1], Ids(customers));
            Assert.Equal("2", customers.EnumerateArray().Single(x => x.GetProperty("id").GetInt32() == ada).GetProperty("phone").GetString());

            // Deleting the customer must also remove its vehicle, as the empty vehicle list below
            // checks.
            var deleted = await _client.GetAsync("api/Customer/DeleteCustomer/" + ids[1]);
            Assert.Equal("Customer Information Successfully Deleted !", await deleted.Content.ReadFromJsonAsync<string>());
            Assert.DoesNotContain(ids[1], Ids(await Json(_client.GetAsync("api/Customer/GetAllCustomers"))));
            Assert.Empty(Ids(await Json(_client.GetAsync("api/Customer/GetVehicleList/" + ids[1]))));

            // 999999 is an ID that no row in the new database has, so the delete must answer 400
            // rather than a success message.
            Assert.Equal(HttpStatusCode.BadRequest, (await _client.GetAsync("api/Customer/DeleteCustomer/999999")).StatusCode);
        }

        [Fact]
        public async Task Vehicles_AreListedAndDeletedWithTheirVisits()
        {
            int[] ids = await AddUserCustomerVehicle(_client, "vehicles");
            await _client.PostAsJsonAsync("api/Customer/AddUpdateVehicle", new { customerID = ids[1], make = "Fiat", model = "Uno", year = "1990" });
            var vehicles = await Json(_client.GetAsync("api/Customer/GetVehicleList/" + ids[1]));
            Assert.Equal(2, vehicles.GetArrayLength());
            // Index 1 relies on the list returning vehicles in the order they were added.
            Assert.Equal("Uno", vehicles[1].GetProperty("model").GetString());
            // A repair on the first vehicle lets the check below show that the vehicle's visits go
            // with it.
            await AddRepair(_client, ids, DateTime.Today);

            var deleted = await _client.GetAsync("api/Customer/DeleteVehicle/" + ids[2]);
            Assert.Equal("Vehicle Information Successfully Deleted !", await deleted.Content.ReadFromJsonAsync<string>());
            Assert.Empty(Ids(await Json(_client.GetAsync("api/Repair/GetRepairList/" + ids[2]))));
            // Only the second vehicle, the Fiat, remains for this customer.
            Assert.Equal(new[] { Ids(vehicles)[1] }, Ids(await Json(_client.GetAsync("api/Customer/GetVehicleList/" + ids[1]))));

            Assert.Equal(HttpStatusCode.BadRequest, (await _client.GetAsync("api/Customer/DeleteVehicle/999999")).StatusCode);
        }

        [Fact]
        public async Task RepairSearchList_HasOneRowPerVehicleOrderedByFullName()
        {
            // The Y name is added before xena, so only ordering by name, not insertion order, can
            // put xena's row first.
            await AddUserCustomerVehicle(_client, "Yuri");
            int[] xena = await AddUserCustomerVehicle(_client, "Xena");

            var rows = (await Json(_client.GetAsync("api/Repair/GetRepairSearchList"))).EnumerateArray().ToList();
            var names = rows.Select(x => x.GetProperty("customerFullName").GetString()).ToList();
            // Ordinal comparison goes by character code, so an uppercase initial sorts before a
            // lowercase one; for example, 'X' (88) comes before 'c' (99). The check covers every
            // row in the shared database.
            Assert.Equal(names.OrderBy(x => x, StringComparer.Ordinal), names);
            // Single also asserts that there is exactly one row for this vehicle.
            var row = rows.Single(x => x.GetProperty("vehicleID").GetInt32() == xena[2]);
            Assert.Equal("Xena Owner", row.GetProperty("customerFullName").GetString());
            Assert.Equal(xena[1], row.GetProperty("customerID").GetInt32());
            Assert.True(names.IndexOf("Xena Owner") < names.IndexOf("Yuri Owner"));
        }
    }
}
