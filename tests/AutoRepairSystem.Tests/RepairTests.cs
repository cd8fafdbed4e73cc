/*
 * Tests of the repair endpoints: history order and date filtering, refusal of bad forms, deleting
 * a visit with its image rows, and the life of uploaded photos on disk under wwwroot/images. Photo
 * files are read and deleted through paths relative to the content root that ApiFactory sets. The
 * tests remove the files they may leave.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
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
            // Newest first: recent, today at 10:00, comes before old, ten days back.
            Assert.Equal(new[] { recent, old }, Ids(history));
            Assert.Equal("history", history[0].GetProperty("userName").GetString());

            // The range runs from yesterday to today. recent, at 10:00 today, is inside although
            // dateTo is today's midnight, so the end day counts whole; old, ten days back, is
            // outside.
            var range = new { vehicleID = ids[2], dateFrom = DateTime.Today.AddDays(-1), dateTo = DateTime.Today };
            Assert.Equal(new[] { recent }, Ids(await Json(_client.PostAsJsonAsync("api/Repair/GetRepairListByDate", range))));
            // A one-day range, starting and ending today, still finds the 10:00 visit.
            var startDay = new { vehicleID = ids[2], dateFrom = DateTime.Today, dateTo = DateTime.Today };
            Assert.Equal(new[] { recent }, Ids(await Json(_client.PostAsJsonAsync("api/Repair/GetRepairListByDate", startDay))));

            // Passing old as visitId updates that visit to today at 08:00. It now falls inside the
            // range and sorts after recent at 10:00.
            await AddRepair(_client, ids, DateTime.Today.AddHours(8), null, old);
            Assert.Equal(new[] { recent, old }, Ids(await Json(_client.PostAsJsonAsync("api/Repair/GetRepairListByDate", range))));
        }

        [Fact]
        public async Task AddUpdateRepair_WithoutDateIsRefused()
        {
            // A form without Date must be refused with 400.
            var form = new MultipartFormDataContent { { new StringContent("1"), "VehicleID" } };
            var response = await _client.PostAsync("api/Repair/AddUpdateRepair", form);
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);

            // This form has a Date but uploads an .html file, which must be refused because it is
            // not an image.
            var page = new MultipartFormDataContent { { new StringContent(DateTime.Today.ToString("s")), "Date" } };
            page.Add(new ByteArrayContent(Encoding.UTF8.GetBytes("notes")), "FileList", "notes.html");
            var refused = await _client.PostAsync("api/Repair/AddUpdateRepair", page);
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            // Checked as a substring of the raw body text.
            Assert.Contains("Only image files", await refused.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task DeleteVisit_RemovesVisitAndItsFileRows()
        {
            int[] ids = await AddUserCustomerVehicle(_client, "deletevisit");
            int visit = await AddRepair(_client, ids, DateTime.Today, null, 0, "photo.jpg");
            // GetImage takes the customer ID, not the visit ID.
            var images = await Json(_client.GetAsync("api/Repair/GetImage/" + ids[1]));
            Assert.Single(Ids(images));

            var response = await _client.GetAsync("api/Repair/DeleteVisit/" + visit);
            Assert.Equal("Repair Information Successfully Removed!", await response.Content.ReadFromJsonAsync<string>());
            Assert.Empty(Ids(await Json(_client.GetAsync("api/Repair/GetRepairList/" + ids[2]))));
            // Deleting the visit also removes its file rows, so the customer's image list is
            // empty.
            Assert.Empty(Ids(await Json(_client.GetAsync("api/Repair/GetImage/" + ids[1]))));
            // Removes any file left under the stored name; File.Delete does nothing if the file is
            // already gone.
            File.Delete("wwwroot/images/" + images[0].GetProperty("imagePath").GetString());
        }

        [Fact]
        public async Task RepairPhotos_AreSavedServedListedAndDeletedWithVehicle()
        {
            int[] ids = await AddUserCustomerVehicle(_client, "photos");
            // A second customer will upload a file with the same name, car.jpg, so the check below
            // can show that the two stored files stay separate.
            int[] other = await AddUserCustomerVehicle(_client, "samename");
            await AddRepair(_client, ids, DateTime.Today, null, 0, "car.jpg", "engine.png");
            await AddRepair(_client, other, DateTime.Today, null, 0, "car.jpg");

            var images = await Json(_client.GetAsync("api/Repair/GetImage/" + ids[1]));
            // The test expects engine.png's row first and car.jpg's second, the reverse of the
            // upload order.
            string engine = images[0].GetProperty("imagePath").GetString(), car = images[1].GetProperty("imagePath").GetString();
            string otherCar = (await Json(_client.GetAsync("api/Repair/GetImage/" + other[1])))[0].GetProperty("imagePath").GetString();
            // The stored file holds the uploaded bytes, "photo engine.png", as built by AddRepair.
            Assert.Equal("photo engine.png", File.ReadAllText("wwwroot/images/" + engine));
            // The same kind of file is also served by the static-file middleware at images/<name>,
            // without the wwwroot prefix.
            Assert.Equal("photo car.jpg", await _client.GetStringAsync("images/" + car));

            // Deleting one image by its row ID leaves only the other in the list.
            await _client.GetAsync("api/Repair/DeleteImage/" + Ids(images)[0]);
            Assert.Equal(new[] { Ids(images)[1] }, Ids(await Json(_client.GetAsync("api/Repair/GetImage/" + ids[1]))));

            // Deleting the vehicle must remove its remaining photo from disk, while the other
            // customer's upload of the same name is still served.
            await _client.GetAsync("api/Customer/DeleteVehicle/" + ids[2]);
            Assert.False(File.Exists("wwwroot/images/" + car));
            Assert.Equal("photo car.jpg", await _client.GetStringAsync("images/" + otherCar));
            // Cleans up files the test may still leave; File.Delete does nothing when a file is
            // missing.
            File.Delete("wwwroot/images/" + engine);
            File.Delete("wwwroot/images/" + otherCar);
        }
    }
}
