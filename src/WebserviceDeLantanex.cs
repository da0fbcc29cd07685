/*
 * Exposes the team database as SOAP web methods, each forwarding its arguments unchanged to the
 * matching DataAccessLayer method. That layer runs one stored procedure per call inside its own
 * transaction and returns a DataSet for reads or true after commit for writes. SQL errors are
 * rolled back there and rethrown through these methods.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Configuration;
using System.Data;



namespace WebserviceDeLantanex
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class WebserviceDeLantanex : System.Web.Services.WebService
    {
        #region datamembers
            //DataAccessLayer taak is het maken van connectie en aanroepen te beheren
            DataAccessLayer DataAcces;
            Logging.Logging LoggingService;
        #endregion

        #region properties
        string strAppName = "LantaNexService";
        #endregion

        /// <summary>
        /// Class constructor, maakt het gebruik mogelijk van de framework zelf
        /// </summary>
        public WebserviceDeLantanex()
        {
            // Exceptions from building the log writer or the data layer are caught and discarded,
            // so construction never fails; a field whose constructor threw stays null.
            try
            {
                //Pad waarin de logging word opgeslagen
                LoggingService = new Logging.Logging(ConfigurationManager.AppSettings["LoggingPath"] + "WebService.log");
                // Only the SqlConnection object is built here; each data call opens it and closes
                // it again.
                DataAcces = new DataAccessLayer();
            }
            catch (Exception e)
            {
            }
        }

        #region WebMethods
        [WebMethod]
        public System.Data.DataSet HaalLedenOp()
        {
            try
            {
                // Rows come back in a table named members.
                return DataAcces.HaalLedenOp();
            }
            catch (Exception ex)
            {
                // throw ex restarts the exception's stack trace at this line.
                throw ex;
            }
        }

        [WebMethod]
        public bool VoegLidToe(string voornaam, string achternaam, string adres, string postcode, string functie, string ploeg)
        {
            try
            {
                // Returns true only after the insert commits; on a SqlException the caller gets
                // the exception, not false.
                return DataAcces.VoegLidToe(voornaam, achternaam, adres, postcode, functie, ploeg);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        [WebMethod]
        public DataSet SelectTeamNaam()
        {
            try
            {
                return DataAcces.SelectTeamNaam();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        [WebMethod]
        public DataSet Login(string gebruikersnaam, string wachtwoord)
        {
            try
            {
                // Both values go to the Login procedure as parameters, and the returned rows are
                // not checked here.
                return DataAcces.Login(gebruikersnaam, wachtwoord);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        [WebMethod]
        public DataSet GegevensSpelers(string keuze)
        {
            try
            {
                // keuze is sent as the ploegnaam parameter.
                return DataAcces.GegevensSpelers(keuze);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        [WebMethod]
        public bool VoegPloegToe(string ploeg)
        {
            try
            {
                return DataAcces.VoegPloegToe(ploeg);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        [WebMethod]
        public bool UpdateSpelers(string voornaam, string achternaam, string ploeg, string gebruikersnaam, string wachtwoord)
        {
            try
            {
                // achternaam is sent to the UpdateLeden procedure as the parameter naam.
                return DataAcces.UpdateSpelers(voornaam, achternaam, ploeg, gebruikersnaam, wachtwoord);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}
