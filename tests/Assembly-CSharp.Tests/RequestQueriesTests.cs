/*
 * Builds each request body through RequestQueries and parses it with Json.NET's JObject.Parse, so
 * a body with bad escaping fails before any field is checked. Each value is then read back by its
 * JSON path and compared with the input. The inputs hold quotes, backslashes and both together,
 * and each must come back unchanged after the round trip. The page arguments are checked as well:
 * each offset the tests expect equals limit times page.
 */
using DORRATEC.NetworkService;
using Newtonsoft.Json.Linq;
using VSBCommon.Remote.Types;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The request bodies the search, project and sign up jobs send: valid JSON that carries what they were given.</summary>
    public class RequestQueriesTests
    {
        /// <summary>
        /// Plain text, embedded quotes, Windows-style backslashes, and a backslash right before a
        /// quote: each must reach the parsed JSON exactly as given.
        /// </summary>
        [Theory]
        [InlineData("Office")]
        [InlineData("O\"Brien \"main\" wing")]
        [InlineData("C:\\plans\\floor")]
        [InlineData("a\\\"b")]
        public void SearchBodiesCarryTheNameAndThePage(string name)
        {
            // Limit 20 and page 3 must give an offset of 20 × 3 = 60.
            var projects = JObject.Parse(RequestQueries.SearchProjectsByName(20, 3, name));
            Assert.Equal(name, (string)projects["filters"]["and"][0]["name"]["like"]);
            Assert.Equal(20, (int)projects["options"]["limit"]);
            Assert.Equal(60, (int)projects["options"]["offset"]);

            // The project id "11" must become the number 11, and the name sits in an or with an id
            // match. None of these names is numeric, so id.eq is an empty string. Limit 10 and
            // page 2 give an offset of 20.
            var specs = JObject.Parse(RequestQueries.SearchSpecsByProjectAndName("11", 10, 2, name));
            Assert.Equal(11, (long)specs["filters"]["and"][0]["projectId"]["eq"]);
            Assert.Equal(name, (string)specs["filters"]["and"][1]["or"][0]["name"]["like"]);
            Assert.Equal("", (string)specs["filters"]["and"][1]["or"][1]["id"]["eq"]);
            Assert.Equal(20, (int)specs["options"]["offset"]);
        }

        [Fact]
        public void SpecSearchByNumberAlsoMatchesTheId()
        {
            // A numeric search text "1234" fills id.eq with the number 1234, so a spec can be
            // found by its id as well as its name; page 0 gives offset 0.
            var specs = JObject.Parse(RequestQueries.SearchSpecsByName(10, 0, "1234"));
            Assert.Equal(1234, (long)specs["filters"]["and"][0]["or"][1]["id"]["eq"]);
            Assert.Equal(0, (int)specs["options"]["offset"]);
        }

        [Fact]
        public void ProjectAndSignUpBodiesKeepQuotesAndBackslashes()
        {
            // Quotes and backslashes in the name, the address and a collaborator's email exercise
            // the escaping of each string field.
            var project = new ProjectInfo
            {
                name = "The \"Tower\" \\ B",
                area = "120",
                bidDate = "2027-01-31",
                address = "1 \"Main\" St",
                collaborators = new[] { new CollaboratorInfo("a\"b@example.com", "edit") },
                buildingClassId = 3,
                buildingClassValue = "Office",
                countryId = 6251999,
                countryValue = "Canada"
            };
            var body = JObject.Parse(RequestQueries.ProjectInfo(project));
            Assert.Equal(project.name, (string)body["name"]);
            Assert.Equal(project.address, (string)body["address"]);
            Assert.Equal("a\"b@example.com", (string)body["collaborators"][0]["email"]);
            // A building class given without types still produces an empty buildingTypes array
            // rather than a missing key.
            Assert.Empty((JArray)body["building"]["buildingClasses"][0]["buildingTypes"]);
            Assert.Equal(6251999, (long)body["location"]["country"]["id"]);

            // countryId is a string on SignUp and must stay a JSON string, while the int
            // firmTypeId must appear as a number.
            var signUp = new SignUp { firstName = "Zoë \"Z\"", lastName = "D\\Arcy", email = "z@example.com", password = "pa\"ss\\1word", confirmPassword = "pa\"ss\\1word", companyName = "Acme \"Inc\"", address = "2 Rue", jobTitle = "Lead", firmTypeId = 4, countryId = "6251999" };
            var signUpBody = JObject.Parse(RequestQueries.SignUpData(signUp));
            Assert.Equal(signUp.firstName, (string)signUpBody["firstName"]);
            Assert.Equal(signUp.lastName, (string)signUpBody["lastName"]);
            Assert.Equal(signUp.password, (string)signUpBody["password"]);
            Assert.Equal(signUp.companyName, (string)signUpBody["companyName"]);
            Assert.Equal(4, (long)signUpBody["firmTypeId"]);
            Assert.Equal("6251999", (string)signUpBody["location"]["country"]["id"]);
        }

        [Fact]
        public void MastersSpecBodyKeepsTheName()
        {
            // The project id is passed as a string and stays a string here, unlike
            // SearchSpecsByProjectAndName, which turns it into a number.
            var body = JObject.Parse(RequestQueries.MastersSpecProjectData("Lobby \"A\" \\ 2", "15"));
            Assert.Equal("Lobby \"A\" \\ 2", (string)body["name"]);
            Assert.Equal("15", (string)body["projectId"]);
        }
    }
}
