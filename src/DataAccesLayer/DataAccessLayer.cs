using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

// include SQL Client namespace

namespace WebserviceDeLantanex
{
    /// <summary>
    /// Data Access Klasse
    /// </summary>
    internal class DataAccessLayer
    {
        #region properties
        /// <summary>
        /// Read from the "Lantanex" connection string on every access; that entry must exist in the
        /// configuration, or reading ConnectionString throws.
        /// </summary>
        public string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["Lantanex"].ConnectionString; }
        }
        #endregion

        #region datamembers
        /// <summary>
        /// One connection, command, adapter, DataSet and transaction per instance; each public
        /// method replaces them, so calls on one instance must not overlap.
        /// </summary>
        private SqlConnection sqlCon;
        private SqlCommand sqlCmmd;
        private SqlDataAdapter sqlAdapt = new SqlDataAdapter();
        private DataSet data = new DataSet();
        private SqlTransaction sqltrans;
        #endregion

        #region helper Methods
        /// <summary>
        /// Maakt een connectie naar de SQL Server van het project
        /// </summary>
        public void CreateConnection()
        {
            // Only created here; the connection is opened and closed around each stored procedure
            // call.
            sqlCon = new SqlConnection(ConnectionString);
        }

        /// <summary>
        /// Voorbereidende handelingen om een method te kunnen gebruiken
        /// </summary>
        /// <param name="strStoredProcedure">Method die men die wilt gebruiken</param>
        private void Prepare_StoredProcedureCall(string strStoredProcedure)
        {
            sqlCmmd = new SqlCommand(strStoredProcedure, sqlCon);
            sqlCmmd.CommandType = CommandType.StoredProcedure;
            // The adapter holds this command, so parameters added afterwards are still sent when
            // it fills.
            sqlAdapt = new SqlDataAdapter(sqlCmmd);
            // A fresh DataSet per call, so results of an earlier call never carry over into the
            // returned one.
            data = new DataSet();

            // Open throws if the connection is already open, which is why every call path ends in
            // Finish_StoredProcedureCall.
            sqlCon.Open();
            sqltrans = sqlCon.BeginTransaction();

            // A command on a connection with a pending local transaction must carry that
            // transaction, or executing it throws.
            sqlCmmd.Transaction = sqltrans;
        }

        /// <summary>
        /// Methode voor de connectie te sluiten
        /// </summary>
        private void Finish_StoredProcedureCall()
        {
            if (sqlCon.State == ConnectionState.Open)
                sqlCon.Close();
        }
        #endregion

        /// <summary>
        /// Class construtor
        /// </summary>
        public DataAccessLayer()
        {
            this.CreateConnection();
        }

        /// <summary>
        /// Haalt alle leden op die momenteel bij het team zijn
        /// </summary>
        /// <returns type ="DataSet">
        /// De leden worden opgehaald via een SqlDataAdapter die de gegevens kloont in
        /// een Datatable en worden terug gegeven via een DataSet.
        /// </returns>
        public DataSet HaalLedenOp()
        {
            try
            {
                Prepare_StoredProcedureCall("HaalLedenOp");
                // The returned table is named "members"; the other reads use the default name
                // "Table".
                sqlAdapt.Fill(data, "members");
                // Reads commit too, so the transaction is ended before the connection closes.
                sqltrans.Commit();
            }
            catch (SqlException ex)
            {
                // The field is null only when no transaction was ever begun on this instance.
                if (sqltrans != null)
                    sqltrans.Rollback();
                Finish_StoredProcedureCall();
                throw ex;
            }
            try
            {
                // Closing sits outside the first try, so a close failure cannot roll back work
                // already committed.
                Finish_StoredProcedureCall();
            }
            catch (SqlException ex)
            {
                data = null;
                throw ex;
            }
            return data;
        }

        /// <summary>
        /// Voegt lid toe aan het team
        /// </summary>
        /// <returns type="bool">
        /// De method geeft een bool terug, deze returnvalue dient aan te tonen dat de handeling is gelukt.
        /// </returns>
        public bool VoegLidToe(string voornaam,string achternaam,string adres,string postcode, string functie, string ploeg)
        {
            // Only true can be returned, because every failure rethrows from the catch.
            bool isSuccess = false;
            try
            {
                Prepare_StoredProcedureCall("VoegLidToe");

                // A null argument leaves the parameter without a value, so the procedure call
                // fails with a SqlException.
                sqlCmmd.Parameters.AddWithValue("Voornaam", voornaam);
                sqlCmmd.Parameters.AddWithValue("Achternaam", achternaam);
                sqlCmmd.Parameters.AddWithValue("Adres", adres);
                sqlCmmd.Parameters.AddWithValue("Postcode", postcode);
                sqlCmmd.Parameters.AddWithValue("Functie", functie);
                sqlCmmd.Parameters.AddWithValue("Ploeg", ploeg);

                sqlCmmd.ExecuteNonQuery();
                sqltrans.Commit();
                
                isSuccess = true;
            }
            catch (SqlException ex)
            {
                // A failed insert, such as one naming an unknown team, is rolled back and reaches
                // the caller as an exception.
                sqltrans.Rollback();
                Finish_StoredProcedureCall();
                throw ex;
            }
            Finish_StoredProcedureCall();
            return isSuccess;
        }

        /// <summary>
        /// haalt de teams op die het team heeft
        /// </summary>
        /// <returns type="DataSet">
        /// Haalt via een SqlDataAdapter de teams op en kloont deze top een Datatable en
        /// stuurt deze terug via een DataSet
        /// </returns>
        public DataSet SelectTeamNaam()
        {
            try
            {
                Prepare_StoredProcedureCall("SelectTeamNaam");
                // No table name is given, so the filled table is named "Table".
                sqlAdapt.Fill(data);
                sqltrans.Commit();
            }
            catch (SqlException ex)
            {
                if (sqltrans != null)
                    sqltrans.Rollback();
                data = null;
                Finish_StoredProcedureCall();
                throw;
            }
            try
            {
                Finish_StoredProcedureCall();
            }
            catch (SqlException ex)
            {
                data = null;
                throw;
            }
            return data;
        }

        /// <summary>
        /// Login methode
        /// </summary>
        /// <returns type="DataSet">
        /// Via een SqlDataAdapter haalt de methode de gegevens op dewelke overeenkomt met het opgegeven
        /// gebruikersnaam, deze gegeven wordt gecontroleerd met het wachtwoord in de databank. Conrteleert dit met elkaar en stuurt terug via een DataSet
        /// </returns>
        public DataSet Login(string gebruikersnaam,string paswoord)
        {
            try
            {
                Prepare_StoredProcedureCall("Login");

                sqlCmmd.Parameters.AddWithValue("Gebruikersnaam", gebruikersnaam);
                // A wrong password gives an empty table rather than an exception.
                sqlCmmd.Parameters.AddWithValue("Wachtwoord", paswoord);

                sqlAdapt = new SqlDataAdapter(sqlCmmd);
                sqlAdapt.Fill(data);
                sqltrans.Commit();

            }
            catch (SqlException ex)
            {
                if (sqltrans != null)
                    sqltrans.Rollback();
                Finish_StoredProcedureCall();
                throw;
            }
            try
            {
                Finish_StoredProcedureCall();
            }
            catch (Exception ex)
            {
                data = null;
                throw;
            }
            return data;
        }

        /// <summary>
        /// Tabel waarin de methode de informatie opslaat
        /// </summary>
        /// <returns type="bool">
        /// Bool wordt gestuurdn als de handeling gelukt is.
        /// </returns>
        public bool UpdateSpelers(string voornaam, string achternaam,string ploeg,string gebruikersnaam, string wachtwoord)
        {
            bool isSuccess = false;
            try
            {
                // The procedure is UpdateLeden; the last name is passed as parameter naam.
                Prepare_StoredProcedureCall("UpdateLeden");

                sqlCmmd.Parameters.AddWithValue("voornaam", voornaam);
                sqlCmmd.Parameters.AddWithValue("naam",achternaam);
                sqlCmmd.Parameters.AddWithValue("ploeg",ploeg);
                sqlCmmd.Parameters.AddWithValue("gebruikersnaam", gebruikersnaam);
                sqlCmmd.Parameters.AddWithValue("wachtwoord", wachtwoord);

                sqlCmmd.ExecuteNonQuery();
                sqltrans.Commit();
                isSuccess = true;
            }
            catch (SqlException ex)
            {
                sqltrans.Rollback();
                Finish_StoredProcedureCall();
                throw;
            }
            Finish_StoredProcedureCall();
            return isSuccess;
        }

        /// <summary>
        /// Haalt de gegevens van een bepaald lid
        /// </summary>
        /// <returns>
        /// De gegevens worden via een SqlDataAdapter gehaald via de opgegeven ploeg, ze worden geklont in een
        /// Datatable en via een DataSet verstuurd.
        /// </returns>
        public DataSet GegevensSpelers(string keuze)
        {
            try
            {
                Prepare_StoredProcedureCall("GegevensSpeler");
                // A team without members gives an empty table.
                sqlCmmd.Parameters.AddWithValue("ploegnaam", keuze);

                sqlAdapt = new SqlDataAdapter(sqlCmmd);
                sqlAdapt.Fill(data);
                sqltrans.Commit();
            }
            catch (SqlException ex)
            {
                if (sqltrans != null)
                    sqltrans.Rollback();
                data = null;
                Finish_StoredProcedureCall();
                throw;
            }
            try
            {
                Finish_StoredProcedureCall();
            }
            catch (SqlException ex)
            {
                data = null;
                throw;
            }
            return data;
        }

        /// <summary>
        /// Voegd een ploeg toe
        /// </summary>
        /// <returns type="bool">
        /// Deze methode stuurd een bool eenmaal de handeling is gelukt.
        /// </returns>
        public bool VoegPloegToe(string ploeg)
        {
            bool isSuccess = false;
            try
            {
                Prepare_StoredProcedureCall("VoegPloegToe");

                sqlCmmd.Parameters.AddWithValue("Ploegnaam", ploeg);

                sqlCmmd.ExecuteNonQuery();
                sqltrans.Commit();

                isSuccess = true;
            }
            catch (SqlException ex)
            {
                // Adding a team name that already exists fails here and is rolled back.
                sqltrans.Rollback();
                Finish_StoredProcedureCall();
                throw ex;
            }
            Finish_StoredProcedureCall();
            return isSuccess;
        }
    }
}
