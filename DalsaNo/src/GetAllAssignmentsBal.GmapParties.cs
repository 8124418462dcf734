/*
 * Marks a driver's selected parties as GMAP through the data layer, but only after three checks
 * show that none of them is cancelled, completed or picked up. Each failed check sets code "113"
 * with its own message. When the update reports code "1", it sends notifications and writes party
 * and driver history. It then reloads the driver's pickup, dropoff and GMAP counts into the
 * result, whatever code the update gave. Exceptions are logged, and the partly filled result is
 * still returned.
 */
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Net.Mail;
using System.Reflection;
using System.Web;
using System.Web.UI;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// This method used for changing gmap parties from driver
        /// and send notifications to respective parties automatically
        /// 
        /// </summary>
        /// <param name="item"></param>
        /// <param name="companyId"></param>
        /// <param name="driverId"></param>
        /// <param name="userName"></param>
        /// <param name="longitude"></param>
        /// <param name="latitude"></param>
        /// <param name="deviceType"></param>
        /// <param name="key"></param>
        /// <param name="DeviceToken"></param>
        /// <returns></returns>
        public GmapResult ChangeGmapParties(List<Parties> item, string companyId, string driverId, string userName, string longitude, string latitude, string deviceType, string key, string DeviceToken)
        {
            string methodName = MethodBase.GetCurrentMethod().Name.Trim();
            string className = ToString();
            string xmlOutput = string.Empty;
            DataSet dsGmapCheck = new DataSet();
            int rowIndex = 0;
            GmapResult pr = new GmapResult();
            DataSet ds = new DataSet();
            List<PartysCounts> l = new List<PartysCounts>();
            try
            {
                // The same key string built from each item's PartyId_Pk feeds the three checks,
                // the status update and the party history, so all of them act on the same set of
                // parties.
                string PartyIds = KeyValues("PartyId_Pk", item);
                // The checks are nested, so only the first one that fails sets the message and the
                // later checks never run.
                if (!CheckPartyIsCancel(PartyIds, item))
                {
                    if (!CheckPartyIsCompleted(PartyIds, item))
                    {
                            if (!CheckPartyIsPickedUp(PartyIds, item))
                            {
                                // The status update runs only after all three checks have passed.
                                dsGmapCheck = dal.UpdatePartyStatus(key, driverId, "GMAP", PartyIds, userName, "24");
                                // Row index is rowIndex, which is set to 0 and never changed, so only
                                // the first row of the first result table is read; an empty table
                                // throws, and the catch then leaves pr without a response code.
                                string responseCode = dsGmapCheck.Tables["Table"].Rows[rowIndex]["respcode"].ToString();
                                string description = dsGmapCheck.Tables["Table"].Rows[rowIndex]["description"].ToString();
                                pr.ResposeCode = responseCode;
                                pr.Description = description;
                                // Any code other than "1" is still copied into pr above, but then
                                // no notification is sent and no history is written.
                                if (responseCode == "1")
                                {
                                    SendGmapNotification(item, companyId, userName);
                                    // A companyId or driverId that is not numeric makes
                                    // Convert.ToInt32 throw here, after the notification has
                                    // already gone out. pr then keeps code "1" with no history
                                    // written.
                                    CrearePartyHistory(PartyIds, "Party Gmap is done by " + userName + " From " + deviceType + "Mobile", userName, Convert.ToInt32(companyId));
                                    CreateDriverHistory(Convert.ToInt32(driverId), "GMap", userName, Convert.ToInt32(companyId), key, PartyIds, longitude, latitude, DeviceToken);
                                }

                                ds = dal.GetPickupAndDropoffCounts(Convert.ToInt32(companyId), driverId);
                                // This uses the lowercase name "table". DataTableCollection falls
                                // back to a case-insensitive match when only one table fits, so
                                // this finds the "Table" result.
                                foreach (DataRow dr in ds.Tables["table"].Rows)
                                {
                                    PartysCounts pc = new PartysCounts();
                                    // A row with counts 3 and size 5 gives "3(5)". A DBNull value
                                    // concatenates as an empty string, which would give "(5)".
                                    pc.MyDropOff = dr["mydropoffcounts"] + "(" + dr["mydropoffsize"] + ")";
                                    pc.MyPickUp = dr["mypickupcounts"] + "(" + dr["mypickupfsize"] + ")";
                                    pc.Gmap = dr["mygmapcounts"] + "(" + dr["mygmapsize"] + ")";
                                    l.Add(pc);
                                }
                                pr.PickupAndDropoffCounts = l;
                            }
                            else
                            {
                                pr.ResposeCode = "113";
                                pr.Description = "Some of the parties have already picked up";
                            }
                    }
                    else
                    {
                        pr.ResposeCode = "113";
                        pr.Description = "Some of the parties have already completed";
                    }
                }
                else
                {
                    pr.ResposeCode = "113";
                    pr.Description = "Some of the parties have already cancelled";
                }

            }
            catch (Exception ex)
            {
                // The error is logged with the method and class names. pr is returned as it stood
                // when the exception was thrown.
                ExceptionBAL.Exception(ex, methodName, className);

                xmlOutput = Helper.ErrorXml(ex.Message, className);
            }

            return pr;
        }

       
    }
}
