using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Data.Entity.Core.EntityClient;

namespace ShuttleQDAL
{
  public class Utilities
  {
    /// <summary>
    /// The key is the same name the EF context uses, so the SqlConnection takes the provider
    /// connection string out of the EF one; if the key is missing, the indexer returns null and
    /// this throws, so the null check in GetSqlConnection never catches that case.
    /// </summary>
    public string GetConnectionString()
    {
      return new EntityConnectionStringBuilder(ConfigurationManager.ConnectionStrings["ShuttleMobileEntities"].ToString()).ProviderConnectionString;
    }

    public SqlConnection GetSqlConnection()
    {
      string strConnectionString = GetConnectionString();
      if (strConnectionString == null) return null;
      SqlConnection objSqlConnection = new SqlConnection(strConnectionString);
      return objSqlConnection;
    }

    /// <summary>
    /// Executes a Stored Procedure and returns a Dataset filled with the results.
    /// </summary>
    /// <param name="commandText">Stored Procedure to be Executed</param>
    /// <returns>Dataset filled with results from the Stored Procedure</returns>
    public DataSet ExecuteDataSet(string commandText, Hashtable htParameters)
    {
      DataSet dataSet = new DataSet();
      SqlDataAdapter adapter = new SqlDataAdapter();
      SqlConnection connection = GetSqlConnection();
      if (connection == null)
      {
        return null;
      }
      SqlCommand command = new SqlCommand
      {
        Connection = connection,
        CommandType = CommandType.StoredProcedure,
        CommandText = commandText
      };
      foreach (DictionaryEntry param in htParameters)
      {
        // A null value is not turned into DBNull here, so a null argument is sent as a parameter
        // with no value.
        command.Parameters.AddWithValue(param.Key.ToString(), param.Value);
      }
      adapter.SelectCommand = command;
      // Fill opens and closes the connection itself when it is not already open.
      adapter.Fill(dataSet);
      return dataSet;
    }

    ///<summary>
    /// Reads the whole of a table and returns a Dataset filled with the results.
    /// </summary>
    /// <param name="commandText">Table to be read</param>
    /// <returns>Dataset filled with results from the command</returns>
    public DataSet ExecuteTableDataSet(string commandText, Hashtable htParameters)
    {
      DataSet dataSet = new DataSet();
      SqlDataAdapter adapter = new SqlDataAdapter();
      SqlConnection connection = GetSqlConnection();
      if (connection == null)
      {
        return null;
      }
      SqlCommand command = new SqlCommand
      {
        Connection = connection,
        CommandType = CommandType.Text,
        CommandText = "SELECT * FROM " + commandText
      };
      foreach (DictionaryEntry param in htParameters)
      {
        command.Parameters.AddWithValue(param.Key.ToString(), param.Value);
      }
      adapter.SelectCommand = command;
      adapter.Fill(dataSet);
      return dataSet;
    }
  }
}
