using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Xunit;
using static AutoRepairSystem.Tests.ApiFactory;

namespace AutoRepairSystem.Tests
{
    [Collection("Api")]
    public class RepairTests
    {
        private readonly HttpClient _client;

        public RepairTests(ApiFactory factory)
        {
            _client = factory.CreateClient();
        }

        [Fact]
        public async Task RepairHistory_IsNewestFirstAndFiltersByDate()
        {
            int[] ids = await AddUserCustomerVehicle(_client, "history");
            int old = await AddRepair(_client, ids, DateTime.Today.AddDays(-10));
            int recent = await AddRepair(_client, ids, DateTime.Today.AddHours(10));

            var history = await Json(_client.GetAsync("api/Repair/GetRepairList/" + ids[2]));
            Assert.Equal(new[] { recent, old }, Ids(history));
            Assert.Equal("history", history[0].GetProperty("userName").GetString());

            var range = new { vehicleID = ids[2], dateFrom = DateTime.Today.AddDays(-1), dateTo = DateTime.Today };
            Assert.Equal(new[] { recent }, Ids(await Json(_client.PostAsJsonAsync("api/Repair/GetRepairListByDate", range))));

            await AddRepair(_client, ids, DateTime.Today.AddHours(8), null, old);
            Assert.Equal(new[] { recent, old }, Ids(await Json(_client.PostAsJsonAsync("api/Repair/GetRepairListByDate", range))));
        }

        [Fact]
        public async Task AddUpdateRepair_WithoutDateIsRefused()
        {
            var form = new MultipartFormDataContent { { new StringContent("1"), "VehicleID" } };
            var response = await _client.PostAsync("api/Repair/AddUpdateRepair", form);
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }

        [Fact]
        public async Task DeleteVisit_RemovesVisitAndItsFileRows()
        {
            int[] ids = await AddUserCustomerVehicle(_client, "deletevisit");
            string photo = Guid.NewGuid() + ".jpg";
            int visit = await AddRepair(_client, ids, DateTime.Today, null, 0, photo);
            Assert.Single(Ids(await Json(_client.GetAsync("api/Repair/GetImage/" + ids[1]))));

            var response = await _client.GetAsync("api/Repair/DeleteVisit/" + visit);
            Assert.Equal("Repair Information Successfully Removed!", await response.Content.ReadFromJsonAsync<string>());
            Assert.Empty(Ids(await Json(_client.GetAsync("api/Repair/GetRepairList/" + ids[2]))));
            Assert.Empty(Ids(await Json(_client.GetAsync("api/Repair/GetImage/" + ids[1]))));
            File.Delete("wwwroot/images/" + photo);
        }

        [Fact]
        public async Task RepairPhotos_AreSavedServedListedAndDeletedWithVehicle()
        {
            int[] ids = await AddUserCustomerVehicle(_client, "photos");
            string first = Guid.NewGuid() + ".jpg", second = Guid.NewGuid() + ".png";
            await AddRepair(_client, ids, DateTime.Today, null, 0, first, second);

            foreach (string photo in new[] { first, second })
            {
                Assert.Equal("photo " + photo, File.ReadAllText("wwwroot/images/" + photo));
                Assert.Equal("photo " + photo, await _client.GetStringAsync("images/" + photo));
            }
            var images = await Json(_client.GetAsync("api/Repair/GetImage/" + ids[1]));
            Assert.Equal(second, images[0].GetProperty("imagePath").GetString());
            Assert.Equal(first, images[1].GetProperty("imagePath").GetString());

            await _client.GetAsync("api/Repair/DeleteImage/" + Ids(images)[0]);
            Assert.Equal(new[] { Ids(images)[1] }, Ids(await Json(_client.GetAsync("api/Repair/GetImage/" + ids[1]))));

            await _client.GetAsync("api/Customer/DeleteVehicle/" + ids[2]);
            Assert.False(File.Exists("wwwroot/images/" + first));
            File.Delete("wwwroot/images/" + second);
        }
    }
}
