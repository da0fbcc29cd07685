/*
 * Integration tests that drive a running SOAP 1.1 service over HTTP, one web method call at a
 * time. Roep wraps name/value pairs in an envelope, posts it and returns the single element inside
 * the response body, which is either a result or a Fault. Kolom then picks values out of that
 * element. Uniek adds a random suffix to each team and person name, so tests can share one
 * database without clashing. Each test first creates its own team and members, then checks them
 * through the read methods.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace WebserviceDeLantanex.Tests
{
    /// <summary>
    /// Roept de zeven web methods aan over SOAP 1.1, zoals de clients van de gestarte webservice dat doen
    /// </summary>
    public class WebserviceTests
    {
        #region datamembers
        /// <summary>
        /// Taken from LANTANEX_URL when that variable is set, otherwise the local address, so the
        /// service must already be listening there.
        /// </summary>
        private static readonly string strUrl = Environment.GetEnvironmentVariable("LANTANEX_URL") ?? "http://127.0.0.1:8080/WebserviceDeLantanex.asmx";
        private static readonly HttpClient client = new HttpClient();
        #endregion

        #region helper Methods
        /// <summary>
        /// Roept een web method aan
        /// </summary>
        /// <param name="strMethode">Naam van de web method</param>
        /// <param name="parameters">Namen en waarden van de parameters, om beurten</param>
        /// <returns>Het antwoord uit de SOAP body, of de soap:Fault</returns>
        private static XElement Roep(string strMethode, params string[] parameters)
        {
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            XNamespace tempuri = "http://tempuri.org/";
            XElement aanroep = new XElement(tempuri + strMethode);
            // The parameters are read as pairs of name then value, so the array must have an even
            // length. For example ("ploeg", "Heren x") becomes <ploeg>Heren x</ploeg>.
            for (int i = 0; i < parameters.Length; i += 2)
                aanroep.Add(new XElement(tempuri + parameters[i], parameters[i + 1]));

            HttpRequestMessage verzoek = new HttpRequestMessage(HttpMethod.Post, strUrl);
            verzoek.Content = new StringContent(new XElement(soap + "Envelope", new XElement(soap + "Body", aanroep)).ToString(), Encoding.UTF8, "text/xml");
            verzoek.Headers.Add("SOAPAction", "\"http://tempuri.org/" + strMethode + "\"");
            // Blocks on the call and does not check the HTTP status, so an error response is still
            // parsed and its soap:Fault is returned to the caller.
            string antwoord = client.Send(verzoek).Content.ReadAsStringAsync().Result;
            // Single throws unless there is exactly one Body with exactly one child element.
            return XDocument.Parse(antwoord).Descendants(soap + "Body").Single().Elements().Single();
        }

        /// <summary>
        /// De waarden van een kolom in de rijen van een DataSet uit het antwoord
        /// </summary>
        private static string[] Kolom(XElement antwoord, string strKolom)
        {
            // The string converts to a name without a namespace, and elements at any depth are
            // matched. Nothing found gives an empty array, which the tests use to show that a row
            // is absent.
            return antwoord.Descendants(strKolom).Select(x => x.Value).ToArray();
        }

        /// <summary>
        /// Een naam die geen andere test gebruikt
        /// </summary>
        private static string Uniek(string strNaam)
        {
            // Keeps the first 8 hex digits of the GUID, so "Heren" becomes for example "Heren
            // 3f2a9c1b".
            return strNaam + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
        #endregion

        [Fact]
        public void VoegPloegToe_ToontPloegInSelectTeamNaam()
        {
            string ploeg = Uniek("Heren");

            // Value joins all text inside the response element, which is the boolean result here.
            Assert.Equal("true", Roep("VoegPloegToe", "ploeg", ploeg).Value);
            Assert.Contains(ploeg, Kolom(Roep("SelectTeamNaam"), "ploegnaam"));
        }

        [Fact]
        public void VoegLidToe_ToontLidInHaalLedenOpEnGegevensSpelers()
        {
            string ploeg = Uniek("Dames");
            string voornaam = Uniek("Jan");
            Roep("VoegPloegToe", "ploeg", ploeg);

            Assert.Equal("true", Roep("VoegLidToe", "voornaam", voornaam, "achternaam", "Peeters", "adres", "Kerkstraat 1", "postcode", "2000", "functie", "speler", "ploeg", ploeg).Value);
            Assert.Contains(voornaam, Kolom(Roep("HaalLedenOp"), "voornaam"));
            // Comparing whole arrays also proves that this team has exactly one member.
            Assert.Equal(new[] { voornaam }, Kolom(Roep("GegevensSpelers", "keuze", ploeg), "voornaam"));
        }

        [Fact]
        public void UpdateSpelers_LaatLidInloggenMetNieuweGegevens()
        {
            string ploeg = Uniek("Jeugd");
            string nieuwePloeg = Uniek("Veteranen");
            string voornaam = Uniek("An");
            string gebruikersnaam = Uniek("an");
            Roep("VoegPloegToe", "ploeg", ploeg);
            Roep("VoegPloegToe", "ploeg", nieuwePloeg);
            Roep("VoegLidToe", "voornaam", voornaam, "achternaam", "Janssens", "adres", "Markt 2", "postcode", "3000", "functie", "trainer", "ploeg", ploeg);

            Assert.Equal("true", Roep("UpdateSpelers", "voornaam", voornaam, "achternaam", "Janssens", "ploeg", nieuwePloeg, "gebruikersnaam", gebruikersnaam, "wachtwoord", "geheim").Value);
            // Login with the new username and password must return the updated row.
            XElement login = Roep("Login", "gebruikersnaam", gebruikersnaam, "wachtwoord", "geheim");
            Assert.Equal(new[] { voornaam }, Kolom(login, "voornaam"));
            Assert.Equal(new[] { nieuwePloeg }, Kolom(login, "ploeg"));
            // After the update the member no longer appears under the old team.
            Assert.Empty(Kolom(Roep("GegevensSpelers", "keuze", ploeg), "voornaam"));
            // A wrong password must return no rows rather than a Fault.
            Assert.Empty(Kolom(Roep("Login", "gebruikersnaam", gebruikersnaam, "wachtwoord", "fout"), "voornaam"));
        }

        [Fact]
        public void GeweigerdeSchrijfactie_GeeftFaultEnServiceAntwoordtVerder()
        {
            string ploeg = Uniek("Gemengd");
            Roep("VoegPloegToe", "ploeg", ploeg);

            // Adding the same team a second time must be refused.
            Assert.Equal("Fault", Roep("VoegPloegToe", "ploeg", ploeg).Name.LocalName);
            Assert.Equal("Fault", Roep("VoegLidToe", "voornaam", Uniek("Piet"), "achternaam", "Maes", "adres", "", "postcode", "", "functie", "", "ploeg", Uniek("Onbekend")).Name.LocalName);
            // A refused call must leave the earlier data readable and the service still answering.
            Assert.Contains(ploeg, Kolom(Roep("SelectTeamNaam"), "ploegnaam"));
        }
    }
}
