/*
 * Records a message through a stored procedure. For text messages, it first raises the company's
 * package usage counter through a second procedure, and both calls go through the inherited
 * ExecuteDataSet.
 */
using System.Collections;
using System.Data;

namespace ShuttleQDAL
{
  public class Messagelog : Utilities
  {

    ShuttleMobileEntities _ctx = new ShuttleMobileEntities();
    public DataSet InsertMessageLog(string from, string to, string message, int partyId, int companyId, string createdBy, string identifier, string communicationType, string actionType)
    {
      // increment text message usage count for the company.
      if (communicationType == "TEXT")
      {
        // Runs before the insert, so the count is already raised if the log insert then fails; the
        // comparison is case-sensitive, so "text" is not counted.
        IncrementPackageFeatureUsage(companyId, "TEXT_COUNT");
      }
      Hashtable htMsg = new Hashtable
      {
        { "@CompanyID", companyId },
        { "@From", from },
        { "@To", to },
        { "@Message", message },
        { "@PartyId", partyId },
        { "@CreatedBy", createdBy },
        {"@Identifier", identifier },
        {"@CommunicationType", communicationType },
        {"@ActionType", actionType }
      };
      return ExecuteDataSet("Usp_Mobile_InsertMessageLog", htMsg);
    }


    private DataSet IncrementPackageFeatureUsage(int companyId, string featureType)
    {
      Hashtable htMsg = new Hashtable
      {
        { "@CompanyID", companyId },
        { "@FeatureType", featureType }

      };
      return ExecuteDataSet("USP_INCR_USERS_PKG_COUNT1", htMsg);
    }
  }
}
