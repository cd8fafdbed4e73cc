using Xunit;

namespace AutoRepairSystem.Tests
{
    // One started program for all tests: they share its working directory, database and theme file.
    [CollectionDefinition("Api")]
    public class ApiCollection : ICollectionFixture<ApiFactory>
    {
    }
}
