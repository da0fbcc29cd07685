namespace Logging
{
    /// <summary>
    /// Logging klasse van de webservice
    /// </summary>
    public class Logging
    {
        #region datamembers
        //Pad van het bestand waarin de logging word opgeslagen
        private string strPad;
        #endregion

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="pad">Pad van het logbestand</param>
        public Logging(string pad)
        {
            // Only stores the path; no file is opened or created here.
            strPad = pad;
        }
    }
}
