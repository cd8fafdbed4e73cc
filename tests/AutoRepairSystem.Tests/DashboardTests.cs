/*
 * Tests of the dashboard endpoints, which group visits by visit day and by next-appointment day
 * relative to today, by status and date, and by appointment date. Repairs are dated from
 * DateTime.Today with fixed hours, so each lands on a known day whenever the tests run.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Xunit;
using static AutoRepairSystem.Tests.ApiFactory;

namespace AutoRepairSystem.Tests
{
    [Collection("Api")]
    public class DashboardTests
    {
        private readonly HttpClient _client;

        public DashboardTests(ApiFactory factory)
        {
            _client = factory.CreateClient();
        }

        [Fact]
        public async Task GetSummary_SortsRepairsAndAppointmentsByDay()
        {
            int[] ids = await AddUserCustomerVehicle(_client, "dash");
            // Visit today at 09:00 with an appointment tomorrow at 08:00.
            int today = await AddRepair(_client, ids, DateTime.Today.AddHours(9), DateTime.Today.AddDays(1).AddHours(8));
            // Visit yesterday at 09:00 with an appointment today at 16:00.
            int yesterday = await AddRepair(_client, ids, DateTime.Today.AddDays(-1).AddHours(9), DateTime.Today.AddHours(16));

            var summary = await Json(_client.GetAsync("api/Dashboard/GetSummary"));
            // Repair lists go by visit day and appointment lists by NextAppointment day. The
            // in-progress list must hold today's visit, whose status AddRepair set to In-Progress.
            Assert.Contains(today, Ids(summary.GetProperty("repairListToday")));
            Assert.DoesNotContain(yesterday, Ids(summary.GetProperty("repairListToday")));
            Assert.Contains(yesterday, Ids(summary.GetProperty("repairListYesterDay")));
            Assert.Contains(today, Ids(summary.GetProperty("appointmentTomorrow")));
            Assert.Contains(yesterday, Ids(summary.GetProperty("appointmentListToday")));
            Assert.Contains(today, Ids(summary.GetProperty("inprogressListToday")));
            // Dashboard list items carry the visit user's userName.
            Assert.Equal("dash", summary.GetProperty("repairListToday")[0].GetProperty("userName").GetString());

            Assert.Contains(today, Ids(await Json(_client.GetAsync("api/Dashboard/GetRepairListToday"))));
            Assert.Contains(yesterday, Ids(await Json(_client.GetAsync("api/Dashboard/GetAppointmentListToday"))));
            // Both visits are In-Progress, but only yesterday's falls on the date asked for, so
            // the answer must be exactly that one visit.
            var byStatus = Ids(await Json(_client.PostAsJsonAsync("api/Dashboard/GetRepairListByStatus", new { status = "In-Progress", date = DateTime.Today.AddDays(-1) })));
            Assert.Equal(new[] { yesterday }, byStatus);
        }

        [Fact]
        public async Task GetAppointmentsByDate_FindsThatDayAndRefusesBadDate()
        {
            int[] ids = await AddUserCustomerVehicle(_client, "appointments");
            // The appointment is 20 days ahead at 14:00. The exact-equality check below needs no
            // other test to book that day.
            int visit = await AddRepair(_client, ids, DateTime.Today, DateTime.Today.AddDays(20).AddHours(14));

            string day = DateTime.Today.AddDays(20).ToString("yyyy-MM-dd");
            // The day goes in the route as yyyy-MM-dd, and the 14:00 time must not prevent the
            // match.
            Assert.Equal(new[] { visit }, Ids(await Json(_client.GetAsync("api/Dashboard/GetAppointmentsByDate/" + day))));
            // The following day must come back empty, so matching is by single day and not by a
            // range onward.
            Assert.Empty(Ids(await Json(_client.GetAsync("api/Dashboard/GetAppointmentsByDate/" + DateTime.Today.AddDays(21).ToString("yyyy-MM-dd")))));

            // A route value that does not parse as a date must give 400.
            var bad = await _client.GetAsync("api/Dashboard/GetAppointmentsByDate/notadate");
            Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
        }

        [Fact]
        public async Task UpdateStatus_SavesStatusAndAnswersUnknownVisit()
        {
            int[] ids = await AddUserCustomerVehicle(_client, "status");
            // The visit is dated 30 days back so that no other test's visit shares its day in the
            // status query.
            int visit = await AddRepair(_client, ids, DateTime.Today.AddDays(-30));

            // The status is free text: "Done" comes back from the status query exactly as it was
            // sent.
            var changed = await _client.PostAsJsonAsync("api/Dashboard/UpdateStatus", new { visitId = visit, status = "Done" });
            Assert.Equal("Repair status successfully changed!", await changed.Content.ReadFromJsonAsync<string>());
            var done = Ids(await Json(_client.PostAsJsonAsync("api/Dashboard/GetRepairListByStatus", new { status = "Done", date = DateTime.Today.AddDays(-30) })));
            Assert.Equal(new[] { visit }, done);

            // An unknown visit answers a message containing "could not be changed"; the status
            // code is not asserted.
            var unknown = await _client.PostAsJsonAsync("api/Dashboard/UpdateStatus", new { visitId = 999999, status = "Done" });
            Assert.Contains("could not be changed", await unknown.Content.ReadFromJsonAsync<string>());
        }
    }
}
