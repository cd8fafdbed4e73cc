/*
 * Tests of the user and setting endpoints: adding and updating users and the rules on user names,
 * password handling on read and at login, the make catalog, switching the theme file on disk, and
 * the sample forecast. User names are distinct in each test because names must be unique across
 * the shared database.
 */
using AutoRepairSystem.DataAccess;
using Microsoft.Extensions.DependencyInjection;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Xunit;
using static AutoRepairSystem.Tests.ApiFactory;

namespace AutoRepairSystem.Tests
{
    [Collection("Api")]
    public class UserSettingTests
    {
        /// <summary>
        /// Kept so that a test can open a service scope and read the database directly.
        /// </summary>
        private readonly ApiFactory _factory;
        private readonly HttpClient _client;

        public UserSettingTests(ApiFactory factory)
        {
            _factory = factory;
            _client = factory.CreateClient();
        }

        [Fact]
        public async Task AddUpdateUser_UpdatesByIdAndRefusesNameOfAnotherUser()
        {
            await _client.PostAsJsonAsync("api/User/AddUpdateUser", new { userName = "ann", password = "a" });
            await _client.PostAsJsonAsync("api/User/AddUpdateUser", new { userName = "ben", password = "b" });
            int benId = (await Json(_client.GetAsync("api/User/GetUserByUserName/ben"))).GetProperty("id").GetInt32();

            // Updating ben by id to a name that ann already holds must give 400 with a "User Name
            // already in use" message.
            var taken = await _client.PostAsJsonAsync("api/User/AddUpdateUser", new { id = benId, userName = "ann" });
            Assert.Equal(HttpStatusCode.BadRequest, taken.StatusCode);
            Assert.Contains("User Name already in use", await taken.Content.ReadAsStringAsync());

            // Keeping his own name is allowed, so only lastName changes.
            var updated = await _client.PostAsJsonAsync("api/User/AddUpdateUser", new { id = benId, userName = "ben", lastName = "Hill" });
            Assert.Equal("User Information Successfully Updated!", await updated.Content.ReadFromJsonAsync<string>());
            var ben = await Json(_client.GetAsync("api/User/GetUserByUserName/ben"));
            Assert.Equal("Hill", ben.GetProperty("lastName").GetString());
        }

        [Fact]
        public async Task GetUserByUserName_HidesPassword_AndIsUserNameUniqueTellsTakenNames()
        {
            await _client.PostAsJsonAsync("api/User/AddUpdateUser", new { userName = "carl", email = "c@shop", password = "secret" });
            var carl = await Json(_client.GetAsync("api/User/GetUserByUserName/carl"));
            Assert.Equal("c@shop", carl.GetProperty("email").GetString());
            // Reading a user must return password as JSON null, whatever is stored for it.
            Assert.Equal(System.Text.Json.JsonValueKind.Null, carl.GetProperty("password").ValueKind);

            // IsUserNameUnique answers false for a name that is taken and true for one that is
            // not.
            Assert.False(await _client.GetFromJsonAsync<bool>("api/User/IsUserNameUnique/carl"));
            Assert.True(await _client.GetFromJsonAsync<bool>("api/User/IsUserNameUnique/nobody"));
        }

        [Fact]
        public async Task IsUserAvailable_LogsInAndRefusesWrongPassword()
        {
            await _client.PostAsJsonAsync("api/User/AddUpdateUser", new { userName = "dora", firstName = "Dora", lastName = "Lee", password = "pw" });
            // Reads the row through a new scope's context to show that the stored password differs
            // from the plain text sent.
            using (var scope = _factory.Services.CreateScope())
                Assert.NotEqual("pw", scope.ServiceProvider.GetRequiredService<DBAutoRepairsContext>().TB_User.Single(x => x.UserName == "dora").Password);

            // A login with the right password answers with fullName, which joins firstName and
            // lastName with a space, and a positive userID.
            var login = await Json(_client.PostAsJsonAsync("api/User/IsUserAvailable", new { userName = "dora", password = "pw" }));
            Assert.Equal("Dora Lee", login.GetProperty("fullName").GetString());
            Assert.True(login.GetProperty("userID").GetInt32() > 0);

            // A wrong password gives 400 with the incorrect-name-or-password message, including
            // its trailing space.
            var wrong = await _client.PostAsJsonAsync("api/User/IsUserAvailable", new { userName = "dora", password = "bad" });
            Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
            Assert.Contains("Incorrect User Name / Password ! ", await wrong.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task AddUpdateMake_AddsAndUpdatesById()
        {
            // The new row's id is found in the full list by its make; Single also requires that
            // only one Audi row exists.
            await _client.PostAsJsonAsync("api/Setting/AddUpdateMake", new { make = "Audi", model = "A3", active = true });
            int id = (await Json(_client.GetAsync("api/Setting/GetAllMakeList"))).EnumerateArray()
                .Single(x => x.GetProperty("make").GetString() == "Audi").GetProperty("id").GetInt32();

            // Posting the same id with model A4 updates the row in place; the answer text speaks
            // of Vehicle Information.
            var updated = await _client.PostAsJsonAsync("api/Setting/AddUpdateMake", new { id, make = "Audi", model = "A4", active = true });
            Assert.Equal("Vehicle Information Successfully Updated!", await updated.Content.ReadFromJsonAsync<string>());
            var audi = (await Json(_client.GetAsync("api/Setting/GetAllMakeList"))).EnumerateArray().Single(x => x.GetProperty("id").GetInt32() == id);
            Assert.Equal("A4", audi.GetProperty("model").GetString());
        }

        [Fact]
        public async Task ActiveMakesAndModels_AreDistinctAndSkipInactive()
        {
            // Kia is added twice as active with Rio and once as inactive with Ceed; Lada is added
            // only as inactive.
            await _client.PostAsJsonAsync("api/Setting/AddUpdateMake", new { make = "Kia", model = "Rio", active = true });
            await _client.PostAsJsonAsync("api/Setting/AddUpdateMake", new { make = "Kia", model = "Rio", active = true });
            await _client.PostAsJsonAsync("api/Setting/AddUpdateMake", new { make = "Kia", model = "Ceed", active = false });
            await _client.PostAsJsonAsync("api/Setting/AddUpdateMake", new { make = "Lada", model = "Niva", active = false });

            // Active makes are distinct: Kia appears once despite two active rows, and Lada does
            // not appear at all.
            var makes = await _client.GetFromJsonAsync<string[]>("api/Setting/GetActiveMakeList");
            Assert.Single(makes, "Kia");
            Assert.DoesNotContain("Lada", makes);
            // Kia's model list holds only active models with duplicates removed: Rio once and no
            // Ceed.
            Assert.Equal(new[] { "Rio" }, await _client.GetFromJsonAsync<string[]>("api/Setting/GetModelList/Kia"));
        }

        [Fact]
        public async Task ApplyDarkTheme_CopiesMatDarkIntoCurrentTheme()
        {
            string css = "ClientApp/dist/assets/css/";
            // CurrentTheme.css is deleted first, so the check below shows the call writes the file
            // rather than finding it already there.
            File.Delete(css + "CurrentTheme.css");

            var response = await _client.GetAsync("api/Setting/ApplyDarkTheme");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The new CurrentTheme.css must have the same text as mat-dark.css.
            Assert.Equal(File.ReadAllText(css + "mat-dark.css"), File.ReadAllText(css + "CurrentTheme.css"));
        }

        [Fact]
        public async Task WeatherForecast_GivesFiveForecasts()
        {
            // The WeatherForecast route, which has no api/ prefix, answers an array of five items.
            var forecasts = await Json(_client.GetAsync("WeatherForecast"));
            Assert.Equal(5, forecasts.GetArrayLength());
        }
    }
}
