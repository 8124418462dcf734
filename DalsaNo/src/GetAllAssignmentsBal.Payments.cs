/*
 * Turns data-access results into mobile response objects for four jobs: looking up a party by its
 * scan code, summarising party and passenger counts for a user, updating a trip, and recording
 * payments. Each method calls `dal`, and in one place `user`, then reads the first row of the
 * table named "Table" for a respcode and description pair. It fills the extra fields only when
 * respcode is "1". The payment methods first reload the party by its unique code, then update the
 * payment status, then write a transaction-history row and a party-history row, in that order.
 * Exceptions are logged through ExceptionBAL and the partly filled response is returned, not
 * rethrown.
 */
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        //Get Party Details By ScanCode
        public PartiesCodeResult PartyInfoByCode(string CompanyId, string Code, string deviceType, string key)
        {
            // methodName and className are only used in the catch block, to tell
            // ExceptionBAL.Exception and Helper.ErrorXml where the failure came from.
            string methodName = MethodBase.GetCurrentMethod().Name.Trim(), className;
            className = this.ToString();
            string url = this.ToString();
            string errorXml = string.Empty;
            DataSet ds = new DataSet();
            // i stays 0, so every Rows[i] reads the first row; the status columns and the party
            // columns are expected in that same single row.
            int i = 0;
            List<Parties> partieslist = new List<Parties>();
            PartiesCodeResult response = new PartiesCodeResult();
            try
            {
                // If "Table" has no rows, the first Rows[i] throws IndexOutOfRangeException inside
                // the try, so the caller gets a response with no code, no description and no data.
                ds = dal.PartyInfoByCode(CompanyId, Code,key);
                string resposecode = ds.Tables["Table"].Rows[i]["respcode"].ToString();
                string description = ds.Tables["Table"].Rows[i]["description"].ToString();
                response.ResposeCode = resposecode;
                response.Description = description;
                // Only respcode "1" fills a party; any other code returns the database's code and
                // description with an empty data list.
                if (resposecode == "1")
                {
                    Parties parties = new Parties();
                    parties.LastName = ds.Tables["Table"].Rows[i]["LastName"].ToString();
                    parties.PartyInfo = ds.Tables["Table"].Rows[i]["Name"].ToString();
                    parties.Code = ds.Tables["Table"].Rows[i]["Code"].ToString();
                    parties.DriverName = ds.Tables["Table"].Rows[i]["Driver"].ToString();
                    // A blank or whitespace-only phone becomes "No phone", and any other value is
                    // trimmed, so " 12345 " becomes "12345".
                    parties.PhoneNumber = ds.Tables["Table"].Rows[i]["PhoneNumber"].ToString().Trim() == "" ? "No phone" : ds.Tables["Table"].Rows[i]["PhoneNumber"].ToString().Trim();
                    parties.PartyType = ds.Tables["Table"].Rows[i]["PartyType"].ToString();
                    parties.LocTo = ds.Tables["Table"].Rows[i]["LocTo"].ToString();
                    parties.LocFrom = ds.Tables["Table"].Rows[i]["LocFrom"].ToString();
                    // PartyId_Pk goes through ToString before Convert.ToInt32, so a DBNull value
                    // turns into "" and throws FormatException, which the catch handles.
                    parties.PartyId = Convert.ToInt32(ds.Tables["Table"].Rows[i]["PartyId_Pk"].ToString());
                    // Reservation parties get the reserve time after the MM/dd/yyyy date, joined
                    // as hours, colon, minutes, a space and Reserve_day_format; other party types
                    // get the date alone.
                    if (ds.Tables["Table"].Rows[i]["PartyType"].ToString() == "Reservation")
                    {
                        parties.Booking_Date = Convert.ToDateTime(ds.Tables["Table"].Rows[i]["Booking_Date"]).ToString("MM/dd/yyyy") + " " + ds.Tables["Table"].Rows[i]["Res_Hours"]?.ToString() + ":" + ds.Tables["Table"].Rows[i]["Res_Minutes"]?.ToString() + " " + ds.Tables["Table"].Rows[i]["Reserve_day_format"]?.ToString();
                    }
                    else
                    {
                        parties.Booking_Date = Convert.ToDateTime(ds.Tables["Table"].Rows[i]["Booking_Date"]).ToString("MM/dd/yyyy");
                    }
                    parties.TotalCharge = Convert.ToDouble(ds.Tables["Table"].Rows[i]["TotalCharge"]);
                    parties.Status = Convert.ToInt32(ds.Tables["Table"].Rows[i]["Status"]);
                    // The same Status value is kept as a number and also turned into display text
                    // through GetStatusText.
                    parties.PartyStatus = GetStatusText(Convert.ToInt32(ds.Tables["Table"].Rows[i]["Status"]));
                    parties.DriverId = Convert.ToInt32(ds.Tables["Table"].Rows[i]["DriverId_Fk"].ToString());
                    // A non-blank account reference gets a "# " prefix, so "A12" becomes "# A12",
                    // and a blank one stays "".
                    parties.AccountRefNumber = ds.Tables["Table"].Rows[0]["AccountRefNumber"].ToString().Trim() == "" ? "" : "# " + ds.Tables["Table"].Rows[0]["AccountRefNumber"].ToString().Trim();
                    parties.PaymentName = ds.Tables["Table"].Rows[i]["PaymentName"].ToString();
                    parties.Size = Convert.ToInt32(ds.Tables["Table"].Rows[i]["Size"]);
                    parties.CreatedBy = ds.Tables["Table"].Rows[i]["CreatedBy"].ToString();
                    partieslist.Add(parties);
                }
                // data is set even when respcode is not "1", so callers get an empty list rather
                // than null.
                response.data = partieslist;
            }
            catch (Exception e)
            {
                ExceptionBAL.Exception(e, methodName, className);
                errorXml = Helper.ErrorXml(e.Message, className);
            }
            return response;
        }

        //Get Party Counts
        public PartiesCountResult GetPartiesCountResult(string companyId, string userId, string type, string key)
        {
            string methodName = MethodBase.GetCurrentMethod().Name.Trim(), className;
            className = this.ToString();
            string url = this.ToString();
            string errorXml = string.Empty;
            DataSet ds = new DataSet();
            int i = 0;
            List<Parties> partieslist = new List<Parties>();
            PartiesCount partiescount = new PartiesCount();
            PartiesCountResult response = new PartiesCountResult();
            List<UserRuleAccess> userruleslist = new List<UserRuleAccess>();
            try
            {
                // userId must parse as an int; a non-numeric id throws here, before ResposeCode is
                // set.
                ds = dal.GetPartyCounts(companyId, Convert.ToInt32(userId),key);
                string resposecode = ds.Tables["Table"].Rows[i]["respcode"].ToString();
                string description = ds.Tables["Table"].Rows[i]["description"].ToString();
                response.ResposeCode = resposecode;
                response.Description = description;
                if (resposecode == "1")
                {
                    partiescount = new PartiesCount();
                    // The DateTime from Helper.GetCompanyTimeZone is turned into text with the
                    // default ToString before it is passed to RecordManagementCounts, so its
                    // format follows the current culture.
                    DateTime datetime = Helper.GetCompanyTimeZone(Convert.ToInt32(companyId));
                    DataSet partiestable = dal.RecordManagementCounts(Convert.ToInt32(companyId), datetime.ToString(),key);
                    // The loop reads partiestable's "table", and DataSet table lookup by name
                    // ignores case when only one table matches, so it finds a table named "Table".
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dr in partiestable.Tables["table"].Rows)
                        {
                            Parties parties = new Parties();
                            parties.PartyType = dr["PartyType"].ToString();
                            parties.ReserveTime = dr["ReserveTime"].ToString();
                            parties.PartyTypeId = Convert.ToInt32(dr["PartyTypeId_Fk"]);
                            parties.Status = Convert.ToInt32(dr["Status"].ToString());
                            parties.Wait = Convert.ToInt32(dr["Wait"]);
                            parties.AdultCount = Convert.ToInt32(dr["AdultCount"]);
                            parties.ChildCount = Convert.ToInt32(dr["ChildCount"]);
                            // WaitingColor is computed only for status 7 or 24. Other rows keep
                            // the default value and so never count as overdue. A blank QuotedWait
                            // is passed to Getwaitingcolor as 0.
                            if (Convert.ToInt32(dr["Status"].ToString()) == 7 || Convert.ToInt32(dr["Status"].ToString()) == 24)
                            {
                                parties.WaitingColor = Getwaitingcolor(Convert.ToInt32(dr["Wait"]), Convert.ToInt32(dr["PartyTypeId_Fk"]), Convert.ToInt32(dr["QuotedWait"].ToString() == "" ? "0" : dr["QuotedWait"].ToString()), Convert.ToInt32(dr["TimeWarn"]));
                            }
                            partieslist.Add(parties);
                        }
                    }
                    // overdue counts rows whose colour is exactly "overdue"; for example, two such
                    // rows out of five give "2".
                    int overdue = partieslist.Where(z => z.WaitingColor == "overdue").Count();
                    partiescount.overdue = overdue.ToString() == "" ? "0" : overdue.ToString();
                    partiescount.assigned = ds.Tables["Table"].Rows[i]["assigned"].ToString();
                    partiescount.unassigned = ds.Tables["Table"].Rows[i]["unassigned"].ToString();
                    // Convert.ToBoolean on a string accepts only "True" or "False" in any case, so
                    // a column value such as "1" or "0" would throw and end the method in the
                    // catch.
                    partiescount.ShiftIn = Convert.ToBoolean(ds.Tables["Table"].Rows[i]["driverStatus"].ToString());
                    partiescount.ModStatus = Convert.ToBoolean(ds.Tables["Table"].Rows[i]["ModStatus"].ToString());
                    partiescount.IsMod = Convert.ToBoolean(ds.Tables["Table"].Rows[i]["IsMod"].ToString());
                    // && binds tighter than ||, so the last clause reads as (Status == 6 && Status
                    // != 4), and the filter keeps statuses 7, 59, 24, 5 and 6.
                    partiescount.totalParties = partieslist.Where(z => z.Status == 7 || z.Status == 59 || z.Status == 24 || z.Status == 5 || z.Status == 6 && z.Status != 4).Count().ToString();
                    // Passengers are AdultCount plus ChildCount. Take a status-7 party with 2
                    // adults and 1 child and a status-5 party with 3 adults: totalParties is "2",
                    // totalPassengers is "6", totalPartiesLeft is "1" and totalPassengersLeft is
                    // "3".
                    partiescount.totalPassengers = partieslist.Where(z => z.Status == 7 || z.Status == 59 || z.Status == 24 || z.Status == 5 || z.Status == 6 && z.Status != 4).AsEnumerable().Sum(z => z.AdultCount + z.ChildCount).ToString();
                    partiescount.totalPartiesLeft = partieslist.Where(z => z.Status == 7 || z.Status == 59 || z.Status == 24).Count().ToString();
                    partiescount.totalPassengersLeft = partieslist.Where(z => z.Status == 7 || z.Status == 59 || z.Status == 24).AsEnumerable().Sum(z => z.AdultCount + z.ChildCount).ToString();
                    // Rule access comes from the `user` component keyed by the numeric user id,
                    // and each row becomes one UserRuleAccess entry.
                    DataSet userRulessTable = user.GetUserRuleAccess(Convert.ToInt32(userId));
                    foreach (DataRow dr in userRulessTable.Tables["table"].Rows)
                    {
                        UserRuleAccess rules = new UserRuleAccess();
                        rules.RuleName = dr["Name"].ToString();
                        rules.Access = Convert.ToBoolean(dr["Access"].ToString());
                        rules.RuleId = Convert.ToInt32(dr["RuleId_Fk"]);
                        userruleslist.Add(rules);
                    }
                    partiescount.UserRuleslist = userruleslist;
                    response.data = partiescount;
                }
                // When the catch runs, the response is returned as far as it was filled, for
                // example with code and description set but data still null.
                return response;
            }
            catch (Exception e)
            {
                ExceptionBAL.Exception(e, methodName, className);
                errorXml = Helper.ErrorXml(e.Message, className);
                return response;
            }
        }

        //Update Trip Status
    public PartiesCodeResult UpdateParty(BarCode data,string companyId,string type,string key,string driverID,string longitude,string latitude)
        {
            string methodName = MethodBase.GetCurrentMethod().Name.Trim(), className;
            className = this.ToString();
            string url = this.ToString();
            string errorXml = string.Empty;
            DataSet ds = new DataSet();
            int i = 0;
            List<Parties> partieslist = new List<Parties>();
            PartiesCodeResult response = new PartiesCodeResult();
            try
            {
                // dal.UpdateParty applies the trip change with the driver id and the coordinates,
                // and the respcode it returns decides how much of the party is reloaded
                // afterwards.
                ds = dal.UpdateParty(data,companyId,key,driverID,longitude,latitude);
                string resposecode = ds.Tables["Table"].Rows[i]["respcode"].ToString();
                string description = ds.Tables["Table"].Rows[i]["description"].ToString();
               
                if (resposecode == "1")
                {
                    // After a successful update the party is read again by data.UniqueCode, so the
                    // returned fields show the state after the update; the respcode of this second
                    // read is not checked.
                    ds = dal.PartyInfoByCode(companyId, data.UniqueCode,key);
                    string Getresposecode = ds.Tables["Table"].Rows[i]["respcode"].ToString();
                    string Getdescription = ds.Tables["Table"].Rows[i]["description"].ToString();
                    Parties parties = new Parties();
                    parties.LastName = ds.Tables["Table"].Rows[i]["LastName"].ToString();
                    parties.PartyInfo = ds.Tables["Table"].Rows[i]["Name"].ToString();
                    parties.Code = ds.Tables["Table"].Rows[i]["Code"].ToString();
                    parties.DriverName = ds.Tables["Table"].Rows[i]["Driver"].ToString();
                    parties.PhoneNumber = ds.Tables["Table"].Rows[i]["PhoneNumber"].ToString().Trim() == "" ? "No phone" : ds.Tables["Table"].Rows[i]["PhoneNumber"].ToString().Trim();
                    parties.PartyType = ds.Tables["Table"].Rows[i]["PartyType"].ToString();
                    parties.LocTo = ds.Tables["Table"].Rows[i]["LocTo"].ToString();
                    parties.LocFrom = ds.Tables["Table"].Rows[i]["LocFrom"].ToString();
                    parties.PartyId = Convert.ToInt32(ds.Tables["Table"].Rows[i]["PartyId_Pk"].ToString());
                    if (ds.Tables["Table"].Rows[i]["PartyType"].ToString() == "Reservation")
                    {
                        parties.Booking_Date = Convert.ToDateTime(ds.Tables["Table"].Rows[i]["Booking_Date"]).ToString("MM/dd/yyyy") + " " + ds.Tables["Table"].Rows[i]["Res_Hours"]?.ToString() + ":" + ds.Tables["Table"].Rows[i]["Res_Minutes"]?.ToString() + " " + ds.Tables["Table"].Rows[i]["Reserve_day_format"]?.ToString();
                    }
                    else
                    {
                        parties.Booking_Date = Convert.ToDateTime(ds.Tables["Table"].Rows[i]["Booking_Date"]).ToString("MM/dd/yyyy");
                    }
                    parties.TotalCharge = Convert.ToDouble(ds.Tables["Table"].Rows[i]["TotalCharge"]);
                    parties.Status = Convert.ToInt32(ds.Tables["Table"].Rows[i]["Status"]);
                    parties.PartyStatus = GetStatusText(Convert.ToInt32(ds.Tables["Table"].Rows[i]["Status"]));
                    parties.DriverId = Convert.ToInt32(ds.Tables["Table"].Rows[i]["DriverId_Fk"].ToString());
                    parties.AccountRefNumber = ds.Tables["Table"].Rows[0]["AccountRefNumber"].ToString().Trim() == "" ? "" : "# " + ds.Tables["Table"].Rows[0]["AccountRefNumber"].ToString().Trim();
                    parties.PaymentName = ds.Tables["Table"].Rows[i]["PaymentName"].ToString();
                    parties.Size = Convert.ToInt32(ds.Tables["Table"].Rows[i]["Size"]);
                    parties.CreatedBy = ds.Tables["Table"].Rows[i]["CreatedBy"].ToString();
                    partieslist.Add(parties);
                }
                else if (resposecode == "106")
                {
                    // For code "106" only Code and TotalCharge are reloaded and returned.
                    ds = dal.PartyInfoByCode(companyId, data.UniqueCode, key);
                    string Getresposecode = ds.Tables["Table"].Rows[i]["respcode"].ToString();
                    string Getdescription = ds.Tables["Table"].Rows[i]["description"].ToString();
                    Parties parties = new Parties();
                    parties.Code = ds.Tables["Table"].Rows[i]["Code"].ToString();
                    parties.TotalCharge = Convert.ToDouble(ds.Tables["Table"].Rows[i]["TotalCharge"].ToString());
                    partieslist.Add(parties);
                }
                // ResposeCode and Description always come from the update call, not the reread.
                // They are assigned after the mapping, so an exception while reading the party
                // leaves them unset even when the update itself succeeded.
                response.data = partieslist;
                response.ResposeCode = resposecode;
                response.Description = description;
            }
            catch (Exception e)
            {
                ExceptionBAL.Exception(e, methodName, className);
                errorXml = Helper.ErrorXml(e.Message, className);
            }
            return response;
        }
        
        //Update Payment Status
        public PaymentStatusResult UpdatePartyPaymentStatus(string paymentOption, string uniqueCode, string companyId, string AccountNumber, string type, string UserName,string key)
        {
            string methodName = MethodBase.GetCurrentMethod().Name.Trim(), className;
            className = this.ToString();
            string url = this.ToString();
            string errorXml = string.Empty;
            DataSet ds = new DataSet();
            int i = 0;
            PaymentStatus paymentStatus = new PaymentStatus();
            PaymentStatusResult response = new PaymentStatusResult();
            try
            {
                // The party is read first because its Status and AddlGratuiaty go into the status
                // update, and its charge columns go into both history records.
                DataSet dsPaymentInfo = dal.PartyInfoByCode(companyId, uniqueCode, key);
                string Status = dsPaymentInfo.Tables[0].Rows[0]["Status"].ToString();
                ds = dal.UpdatePartyPaymentStatus(paymentOption, uniqueCode, Status, AccountNumber, companyId, UserName, dsPaymentInfo.Tables[0].Rows[0]["AddlGratuiaty"].ToString(),key);
                // Any code other than "1" returns at once, so no transaction or party history is
                // written for a rejected update.
                if (ds.Tables["Table"].Rows[i]["respcode"].ToString() != "1")
                {
                    response.ResposeCode = ds.Tables["Table"].Rows[i]["respcode"].ToString();
                    response.Description = ds.Tables["Table"].Rows[i]["description"].ToString();
                    return response;
                }
                // The option code sets the label: "56" is Credit, "55" is Account, "57" is Cash,
                // and any other value is Collect@Pickup.
                string PaymentType = paymentOption == "56" ? "Credit" : paymentOption == "55" ? "Account" : paymentOption == "57" ? "Cash" : "Collect@Pickup";
                // PartyTypeId_Fk "12" is stored as "R" and every other type as "D".
                string PartyType = dsPaymentInfo.Tables[0].Rows[0]["PartyTypeId_Fk"].ToString() == "12" ? "R" : "D";
                // The charge, tax, service tax, gratuity and additional gratuity are passed as
                // separate decimals read from the reloaded party, and the remaining numeric
                // arguments are passed as zero.
                dal.InsertPaymentTransactionHistory(Convert.ToInt32(dsPaymentInfo.Tables[0].Rows[0]["PartyId_Pk"].ToString()), UserName, PartyType, PaymentType, Convert.ToInt32(companyId), AccountNumber
                    , "0", Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["Charge"].ToString()), Convert.ToInt32(paymentOption), 0, Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["taxAmount"].ToString())
                    , Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["ServiceTaxAmount"].ToString()), Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["Gratuiaty"].ToString()), 0, Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["AddlGratuiaty"].ToString()), 0);
                // With Charge 20, taxAmount 1.6, ServiceTaxAmount 0.5, Gratuiaty 3 and
                // AddlGratuiaty 2, totalAmount is 27.1, and the description shows it as "27.10".
                decimal totalAmount = (Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["Charge"].ToString()) + Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["taxAmount"].ToString()) + Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["ServiceTaxAmount"].ToString()) + Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["Gratuiaty"].ToString()) + Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["AddlGratuiaty"].ToString()));
                string Description = PaymentType + " Payment for the amount of $" + totalAmount.ToString("0.00") + " is done by " + UserName + " From " + type + " Mobile ";
                // The party id is sent with a trailing comma, for example "42,".
                dal.InsertPartyHistory(dsPaymentInfo.Tables[0].Rows[0]["PartyId_Pk"].ToString() + ",", "AddToParty", "", "", Description, UserName, "New Record", Convert.ToInt32(companyId), "", "");
                // This code was already checked as "1" above, so on this path the caller gets the
                // same success code and description from the update call.
                string respCode = ds.Tables["Table"].Rows[i]["respcode"].ToString();
                string description = ds.Tables["Table"].Rows[i]["description"].ToString();
                response.ResposeCode = respCode;
                response.Description = description;
            }
            catch (Exception e)
            {
                ExceptionBAL.Exception(e, methodName, className);
                errorXml = Helper.ErrorXml(e.Message, className);
            }
            return response;
        }

        /// <summary>
        /// Used to Payment with Stripe gateway
        /// </summary>
        /// <param name="PaymentOption"></param>
        /// <param name="StripePayodj"></param>
        /// <param name="UniqueCode"></param>
        /// <param name="CompanyId"></param>
        /// <param name="DeviceType"></param>
        /// <param name="UserName"></param>
        /// <returns></returns>
        public CreditCardPaymentResult CreditCardPayment(string PaymentOption, StripePaymentDetails StripePayodj, string UniqueCode, string CompanyId, string DeviceType, string UserName,string Key)
        {
            string methodName = MethodBase.GetCurrentMethod().Name.Trim(), className;
            className = this.ToString();
            string url = this.ToString();
            string errorXml = string.Empty;
            DataSet ds = new DataSet();
            int i = 0;
            CreditCardPaymentResult response = new CreditCardPaymentResult();
            try
            {
                // Only option "56" is processed; any other option returns a response with no code
                // and no description.
                if (PaymentOption == "56")
                {                    
                    // The Stripe settings are read by position: row 0's Value goes to the merchant
                    // id and row 1's Value to the API key, so the row order of this result
                    // matters.
                    ds = dal.GetAppSettings(Convert.ToInt32(CompanyId), "Stripe");
                    string MerchantIDValue = ds.Tables[0].Rows[0]["Value"].ToString();
                    string APIKeyValue = ds.Tables[0].Rows[1]["Value"].ToString();
                    // SetApiKey sets a static, process-wide key that every later Stripe call uses.
                    Stripe.StripeConfiguration.SetApiKey(APIKeyValue);
                    DataSet dsPaymentInfo = dal.PartyInfoByCode(CompanyId, UniqueCode, Key);
                    // A blank additional gratuity counts as 0.00, and Math.Max keeps a negative
                    // value from lowering the amount charged.
                    decimal addlGratuity = Convert.ToDecimal(StripePayodj.AddlGratuiaty == "" ? "0.00" : StripePayodj.AddlGratuiaty);
                    // The amount charged is the party's Charge, taxAmount, ServiceTaxAmount and
                    // Gratuiaty plus the client's additional gratuity.
                    decimal chargeAmount = Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["Charge"].ToString()) + Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["taxAmount"].ToString()) + Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["ServiceTaxAmount"].ToString()) + Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["Gratuiaty"].ToString()) + Math.Max(0m, addlGratuity);
                    // The raw card number, expiry and CVC are first exchanged for a Stripe token;
                    // non-numeric ExpYear or ExpMonth throws FormatException and ends in the
                    // general catch with code "101".
                    Stripe.TokenCreateOptions TokenOptions = new Stripe.TokenCreateOptions
                    {
                        Card = new Stripe.CreditCardOptions
                        {
                            Number = StripePayodj.CreditCardNo,
                            ExpYear = Convert.ToInt64(StripePayodj.ExpYear),
                            ExpMonth = Convert.ToInt64(StripePayodj.ExpMonth),
                            Cvc = StripePayodj.Cvv
                        }
                    };
                    Stripe.TokenService tokenService = new Stripe.TokenService();
                    Stripe.Token gettoken = tokenService.Create(TokenOptions);
                    // The customer and charge are created only when the token has an id; otherwise
                    // the response is returned empty.
                    if (gettoken.Id != null)
                    {
                        Stripe.CustomerService customerService = new Stripe.CustomerService();
                        Stripe.ChargeService chargeService = new Stripe.ChargeService();
                        // A new Stripe customer is created for every payment, with the token as
                        // its source, and the charge is made against that customer.
                        Stripe.Customer customer = customerService.Create(new Stripe.CustomerCreateOptions { Email = StripePayodj.Email, SourceToken = gettoken.Id });
                        // Stripe takes the amount in the smallest currency unit, so 27.10 becomes
                        // 2710. Convert.ToInt64 on a decimal rounds to the nearest whole number,
                        // with halves going to the even side.
                        var Charge = chargeService.Create(new Stripe.ChargeCreateOptions { Amount = Convert.ToInt64(chargeAmount * 100), Description = "Mobile Party Charge", Currency = StripePayodj.Currency, CustomerId = customer.Id });
                        // The database is updated only when the charge status is "succeeded"; any
                        // other status returns an empty response.
                        if (Charge.Status == "succeeded")
                        {
                            var Charges = new Stripe.ChargeService();
                            string Status = dsPaymentInfo.Tables[0].Rows[0]["Status"].ToString();
                            // The account number is passed as "", and the client's additional
                            // gratuity string is passed unchanged.
                            ds = dal.UpdatePartyPaymentStatus(PaymentOption, UniqueCode, Status, "", CompanyId, UserName, StripePayodj.AddlGratuiaty, Key);
                            string resposecode = ds.Tables["Table"].Rows[i]["respcode"].ToString();
                            string description = ds.Tables["Table"].Rows[i]["description"].ToString();
                            if (PaymentOption == "56")
                            {
                                // Payment details store the party's TotalCharge column together
                                // with the card's last four digits and the Stripe charge id.
                                dal.InsertPaymentDetails(Convert.ToInt32(dsPaymentInfo.Tables[0].Rows[0]["PartyId_Pk"].ToString()), Convert.ToInt32(PaymentOption), Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["TotalCharge"].ToString()),
                                Convert.ToInt32(CompanyId), UserName, dsPaymentInfo.Tables[0].Rows[0]["FirstName"].ToString(), dsPaymentInfo.Tables[0].Rows[0]["LastName"].ToString(),
                                dsPaymentInfo.Tables[0].Rows[0]["PhoneNumber"].ToString(), dsPaymentInfo.Tables[0].Rows[0]["Email"].ToString(), Charge.PaymentMethodDetails.Card.Last4, Charge.Id, "", 0);
                            }
                            string PaymentType = PaymentOption == "56" ? "Credit" : PaymentOption == "55" ? "Account" : PaymentOption == "57" ? "Cash" : "Collect@Pickup";
                            string PartyType = dsPaymentInfo.Tables[0].Rows[0]["PartyTypeId_Fk"].ToString() == "12" ? "R" : "D";
                            dal.InsertPaymentTransactionHistory(Convert.ToInt32(dsPaymentInfo.Tables[0].Rows[0]["PartyId_Pk"].ToString()), UserName, PartyType, PaymentType, Convert.ToInt32(CompanyId), Charge.PaymentMethodDetails.Card.Last4
                            , "0", Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["Charge"].ToString()), Convert.ToInt32(PaymentOption), 0, Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["taxAmount"].ToString())
                            , Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["ServiceTaxAmount"].ToString()), Convert.ToDecimal(dsPaymentInfo.Tables[0].Rows[0]["Gratuiaty"].ToString()), 0, Convert.ToDecimal(StripePayodj.AddlGratuiaty == "" ? "0.00" : StripePayodj.AddlGratuiaty),0);
                            // Formatting with "0.00" and parsing again keeps two decimal places in
                            // the decimal, so 27.1 is printed as "27.10" in the description.
                            decimal roundedChargeAmount= Convert.ToDecimal(chargeAmount.ToString("0.00"));
                            string Description = "Credit Payment for the amount of $" + roundedChargeAmount.ToString() + " is done by " + UserName + " From " + DeviceType + " Mobile ";
                            // The Stripe receipt URL is saved with the party history entry next to
                            // the payment description.
                            dal.InsertPartyHistory(dsPaymentInfo.Tables[0].Rows[0]["PartyId_Pk"].ToString() + ",", "AddToParty", "", Charge.ReceiptUrl, Description, UserName, "New Record", Convert.ToInt32(CompanyId), "", "");
                            response.ResposeCode = resposecode;
                            response.Description = description;
                        }
                    }
                }
            }
            catch (Stripe.StripeException e)
            {
                // Stripe failures, such as a declined card or a bad key, return Stripe's error
                // code and message. They are not logged through ExceptionBAL.
                response.ResposeCode = e.StripeError.Code;
                response.Description = e.Message;
            }
            catch (Exception e)
            {
                ExceptionBAL.Exception(e, methodName, className);
                errorXml = Helper.ErrorXml(e.Message, className);
                // Any other failure is logged and returned as code "101" with the exception
                // message.
                response.ResposeCode = "101";
                response.Description = e.Message;
            }
            return response;
        }
    }
}
