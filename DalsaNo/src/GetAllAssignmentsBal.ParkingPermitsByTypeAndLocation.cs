/*
 * Loads parking permits for a company within a date range and shapes them into grouped results,
 * one method grouping by parking type and the other by location. Each method first copies the
 * user's rule flags from Userdal onto instance fields of the partial class, then calls
 * dal.GetParkingPermitsBetweenDates and reads a status row from the DataSet table named "Table1".
 * When that status is "1" and permits exist, every row becomes a ParkingEntity, and the entities
 * are collected under headers that show each group's row count and summed Size. Exceptions are
 * logged through ExceptionBAL and not rethrown, so callers always receive a result object,
 * possibly only partly filled.
 */
using ShuttleQEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Web.Configuration;
using System.Web;
using System.Security;
using System.Security.Permissions;
using System.Data.Odbc;
using ShuttleQDAL;
using DalsaNo;




namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {

        /// <summary>
        /// Builds a ParkingEntityResult whose data groups permits under ParkingTypeName headers.
        /// companyId and userId must parse as integers; a non-numeric value throws FormatException,
        /// which the catch absorbs, leaving the result without a response code. startDate and
        /// endDate may carry '|' where a space belongs and are passed on with it replaced.
        /// </summary>
        public ParkingEntityResult GetParkingPermitsBetweenDatesParkingType(string companyId, string startDate, string endDate, string userId, string commandType, string key,string filterQuery)
        {
            // _funName and _cntrlrName feed the exception logger in the catch block; _funName
            // holds this method's own name taken from reflection.
            string _message, _funName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim(), _cntrlrName = this.ToString(), _appName = this.ToString(), _actName = this.ToString(), _fullerrormsg = string.Empty;
            int Count = 0;
            int TotalCount = 0;
            string TotSize="";
            string Size = string.Empty;
            DataSet ds = new DataSet();
            DataSet dsPartyList = new DataSet();
            DataSet dsPartyDetails = new DataSet();
            DataSet UserRuleAccess = new DataSet();
            List<PartysCounts> lstpartys = new List<PartysCounts>();           
            int index = 0;
            // This object is returned on every path, but its fields are set only on the branches
            // below, so an early exception returns it with default values.
            ParkingEntityResult _ParkingObj = new ParkingEntityResult();
            try
            {
                // Convert.ToInt32 on a null userId yields 0 rather than throwing, so the rule
                // lookup then runs for id 0.
                UserRuleAccess = Userdal.GetUserRuleAccess(Convert.ToInt32(userId));
                if (UserRuleAccess != null)
                {
                    // Only Tables[0] of the rule DataSet is read. Rows whose RuleId_Fk matches
                    // none of the six UserRules values are skipped, and if two rows carry the same
                    // rule id the later one wins.
                    foreach (DataRow user in UserRuleAccess.Tables[0].Rows)
                    {
                        if (Convert.ToInt32(user["RuleId_Fk"]) == (int)UserRules.SeeAssigned)
                        {
                            // Convert.ToBoolean accepts a bool, a number (nonzero is true) or the
                            // strings "True"/"False"; a DBNull Access value throws and ends the
                            // method through the catch.
                            _seeAssigned = Convert.ToBoolean(user["Access"]);
                        }
                        else if (Convert.ToInt32(user["RuleId_Fk"]) == (int)UserRules.SeeUnassigned)
                        {
                            _seeUnassigned = Convert.ToBoolean(user["Access"]);
                        }
                        else if (Convert.ToInt32(user["RuleId_Fk"]) == (int)UserRules.SeeOthers)
                        {
                            _seeOthers = Convert.ToBoolean(user["Access"]);
                        }
                        else if (Convert.ToInt32(user["RuleId_Fk"]) == (int)UserRules.IsDirectDropOff)
                        {
                            _isDirectDropOff = Convert.ToBoolean(user["Access"]);
                        }
                        else if (Convert.ToInt32(user["RuleId_Fk"]) == (int)UserRules.Remove)
                        {
                            _remove = Convert.ToBoolean(user["Access"]);
                        }
                        else if (Convert.ToInt32(user["RuleId_Fk"]) == (int)UserRules.Edit)
                        {
                            _edit = Convert.ToBoolean(user["Access"]);
                        }
                    }
                }
              
                // The '|' to space swap turns a value like "date|time" into "date time" before it
                // reaches the data layer; a null startDate or endDate throws here.
                ds = dal.GetParkingPermitsBetweenDates(Convert.ToInt32(companyId), startDate.Replace('|', ' '), endDate.Replace('|', ' '), commandType, key, filterQuery);
              
                // index stays 0, so only the first row of "Table1" supplies the status; a missing
                // table or an empty row set throws into the catch.
                string respCode = ds.Tables["Table1"].Rows[index]["respcode"].ToString();
                string description = ds.Tables["Table1"].Rows[index]["description"].ToString();


                // Only the exact string "1" counts as success; any other code, including an empty
                // one, goes to the else branch, which copies code and description without data.
                if (respCode == "1")
                {
                    dsPartyDetails = dal.GetCompanymaster(Convert.ToInt32(companyId));

                    // On success with zero permit rows, neither ResposeCode nor Description is
                    // set, so the caller gets the defaults of ParkingEntityResult.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        DataTable tlb = new DataTable();
                        tlb = ds.Tables[0];
                        // Rows are grouped by their ParkingTypeName value; the anonymous key
                        // compares by value, so rows with equal names share a group, and DBNull
                        // names form one group of their own.
                        var countQuery = (from res in tlb.AsEnumerable().GroupBy(it => new { PartyName = it["ParkingTypeName"] })
                                          select res).ToList();


                        // Count and Size are grand totals over all rows, later shown in
                        // PartyAllcounts. Field<int> needs Size to be a non-null Int32, otherwise
                        // it throws into the catch. E.g. three rows sized 2, 1 and 4 give Count 3
                        // and Size "7".
                        Count = ds.Tables[0].Rows.Count;
                        Size = tlb.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();
                        List<ParkingType> pat = new List<ParkingType>();

                        var Party = new ParkingPackageEntity();

                        // PartyHeader holds the distinct type names in ascending order; Distinct
                        // keeps the first occurrence of each, so the sorted order survives it.
                        var PartyHeader = ds.Tables[0].AsEnumerable().Select(dataRow => new { ParkingType = dataRow.Field<string>("ParkingTypeName") })
                                         .OrderBy(jj => jj.ParkingType).Distinct().ToList();

                        // respCode is already "1" here, so this block runs whenever there are
                        // rows.
                        if (respCode == "1")
                        {
                            List<ParkingEntity> _ParkingEntity = new List<ParkingEntity>();
                            // Groups arrive in the order their first row appears in the table, not
                            // in header order; _ParkingEntity accumulates rows across all groups.
                            foreach (var Park in countQuery)
                            {
                                // This list is replaced wholesale by each rebuilt header list
                                // below before it is stored on Party.
                                List<ParkingType> _parkingType = new List<ParkingType>();

                                // Summersize and countname describe only the current group and go
                                // into every row's Counts label.
                                var Summersize = Park.AsEnumerable().Sum(r => r.Field<int>("Size"));
                                var countname = Park.AsEnumerable().Count();


                                foreach (var park in Park.AsEnumerable())
                                {
                                    ParkingEntity pk = new ParkingEntity();
                                    pk.ParkingPermitId = Convert.ToInt32(park["ParkingPermitId"]);
                                    pk.FolioNo = park["FolioNo"].ToString();
                                    // Dates are rendered as 12-hour text with an AM/PM marker
                                    // using the current culture; a DBNull in any of the four date
                                    // columns throws InvalidCastException.
                                    pk.FromDate = Convert.ToDateTime(park["FromDate"]).ToString("MM/dd/yyyy hh:mm tt");
                                    pk.ToDate = Convert.ToDateTime(park["ToDate"]).ToString("MM/dd/yyyy hh:mm tt");
                                    pk.Make = park["Make"].ToString();
                                    pk.Model = park["Model"].ToString();
                                    pk.Color = park["Color"].ToString();
                                    // Charged is converted to double, while the other money
                                    // columns go to decimal; a DBNull in any numeric column throws
                                    // and aborts the whole mapping.
                                    pk.Charged = Convert.ToDouble(park["Charged"]);
                                    pk.ParkingSpaceNo = park["ParkingSpaceNo"].ToString();
                                    pk.Notes = park["Notes"].ToString();
                                    pk.Status = Convert.ToInt32(park["Status"]);
                                    pk.CreatedBy = park["CreatedBy"].ToString();
                                    pk.CreatedDate = Convert.ToDateTime(park["CreatedDate"]).ToString("MM/dd/yyyy hh:mm tt");
                                    pk.ModifiedBy = park["ModifiedBy"].ToString();
                                    pk.ModifiedDate = Convert.ToDateTime(park["ModifiedDate"]).ToString("MM/dd/yyyy hh:mm tt");
                                    pk.FirstName = park["FirstName"].ToString();
                                    pk.LastName = park["LastName"].ToString();
                                    // PartyName puts the last name first, joined to the first name
                                    // by a single space.
                                    pk.PartyName = park["LastName"].ToString() + " " + park["FirstName"].ToString();
                                    pk.Email = park["Email"].ToString();
                                    pk.Phone = park["Phone"].ToString();
                                    pk.Barcode = park["Barcode"].ToString();
                                    pk.CommonId = park["commonId"].ToString();
                                    pk.CompanyId = Convert.ToInt32(park["CompanyId"]);
                                    pk.InternalNotes = park["InternalNotes"].ToString();
                                    pk.ParkingTypeId = Convert.ToInt32(park["ParkingTypeId"]);
                                    pk.PaymentOption = park["PaymentOption"].ToString();
                                    pk.TagNumber = park["TagNumber"].ToString();
                                    pk.Size = Convert.ToInt32(park["Size"]);
                                    pk.adultCount = Convert.ToInt32(park["adultCount"]);
                                    // childCount goes through its string form, so a DBNull becomes
                                    // "" and Convert.ToInt32 throws FormatException.
                                    pk.childCount = Convert.ToInt32(park["childCount"].ToString());
                                    pk.luggageCount = Convert.ToInt32(park["luggageCount"]);
                                    pk.keyTagNumber = park["keyTagNumber"].ToString();
                                    pk.TransportTypeId = Convert.ToInt32(park["TransportTypeId"]);
                                    pk.ParkingLocationId = Convert.ToInt32(park["ParkingLocationId"]);
                                    // A DBNull or empty IsVechileDetails prints as an empty string
                                    // and is treated as 0, giving false; any other value goes
                                    // through Convert.ToBoolean.
                                    pk.IsVechileDetails = Convert.ToBoolean(park["IsVechileDetails"].ToString() == "" ? 0 : park["IsVechileDetails"]);
                                    pk.taxAmount = Convert.ToDecimal(park["taxAmount"]);
                                    pk.AccountRefNumber = park["AccountRefNumber"].ToString();
                                    pk.ServiceTaxAmount = Convert.ToDecimal(park["ServiceTaxAmount"]);
                                    pk.discounttype = Convert.ToInt32(park["discounttype"]);
                                    pk.discountamount = Convert.ToDecimal(park["discountamount"]);
                                    pk.luggagecost = Convert.ToDecimal(park["luggagecost"]);
                                    pk.passengercost = Convert.ToDecimal(park["passengercost"]);
                                    pk.parkingcost = Convert.ToDecimal(park["parkingcost"]);
                                    // CommonId was already read from "commonId" above; this later
                                    // assignment is the value kept.
                                    pk.CommonId = park["CommonId"].ToString();
                                    pk.DailCode = park["DailCode"].ToString();
                                    pk.TotalCharge = Convert.ToDecimal(park["TotalCharge"]);
                                    pk.ParkingTypeName = park["ParkingTypeName"].ToString();
                                    pk.Cost = Convert.ToDecimal(park["Cost"]);
                                    pk.CostTypeId = Convert.ToInt32(park["CostTypeId"]);
                                    pk.CostTypeName = park["CostTypeName"].ToString();
                                    pk.TotalDays = park["TotalDays"].ToString();
                                    pk.LocationName = park["LocationName"].ToString();
                                    pk.TDays = Convert.ToInt32(park["TDays"]);
                                    pk.THours = Convert.ToInt32(park["THours"]);
                                    pk.Checkscan = Convert.ToBoolean(park["Checkscan"]);
                                    pk.Activity = park["Activity"].ToString();
                                    pk.couponCode = park["couponCode"].ToString();
                                    pk.couponAmount = Convert.ToDecimal(park["couponAmount"]);

                                    // Label made from the type name plus group count and size sum,
                                    // e.g. a group named Valet with 3 rows sized 2, 1 and 4 gives
                                    // "Valet 3(7)".
                                    pk.Counts = park["ParkingTypeName"].ToString() + " " + countname.ToString() + "(" + Summersize.ToString() + ")";
                                    // Exact, case-sensitive matches: "Credit" gives "56", "Cash"
                                    // "57", "Collect@PickUp" "58", "COMPLIMENTARY" "-1"; any other
                                    // text, including empty, gives "55".
                                    pk.PaymentOptionId = park["PaymentOption"].ToString() == "Credit" ? "56" : park["PaymentOption"].ToString() == "Cash" ? "57" : park["PaymentOption"].ToString() == "Collect@PickUp" ? "58" : park["PaymentOption"].ToString() == "COMPLIMENTARY" ? "-1" : "55";

                                    // The entity must be added before the header pass below,
                                    // because that pass groups everything in _ParkingEntity,
                                    // including this row.
                                    _ParkingEntity.Add(pk);

                                   
                                    List<ParkingEntity> _dataparking = new List<ParkingEntity>();
                                    List<ParkingType> _dataParkingType = new List<ParkingType>();

                                    // After each added row the headers are rebuilt from scratch
                                    // over all entities so far, and headers with no rows yet are
                                    // left out. Each kept header reads name, count and size sum,
                                    // e.g. "Valet 3(7)", and owns its filtered list.
                                    foreach (var ParkName in PartyHeader)
                                    {
                                        ParkingType _data = new ParkingType();                                       
                                        _data.Parkings = ParkName.ParkingType;
                                        // The lambda reads the Parkings value of this iteration's
                                        // new _data, so each header filters on its own name only.
                                        _dataparking = _ParkingEntity.Where(j => j.ParkingTypeName == _data.Parkings).ToList();
                                        TotalCount = _dataparking.Count();

                                        if (TotalCount > 0)
                                        {
                                            TotSize = _dataparking.Sum(kk => kk.Size).ToString();
                                            _data.ParkingHeader = ParkName.ParkingType + " " + TotalCount.ToString() + "(" + TotSize + ")";
                                            _data.ParkingList = _dataparking;
                                            _dataParkingType.Add(_data);
                                         
                                        }

                                    }
                                    // TotalCount holds the count of the last header visited, the
                                    // last name in PartyHeader order. Party is replaced only when
                                    // that type already has entities; with no DBNull type names
                                    // that holds after the final row, so the final Party covers
                                    // all groups.
                                    if (TotalCount > 0)
                                    {
                                        _parkingType = _dataParkingType;
                                        Party.ParkingType = _parkingType;
                                        // PartyAllcounts uses the grand totals computed before the
                                        // loop, e.g. "3(7)".
                                        Party.PartyAllcounts = Count.ToString() + "(" + Size + ")";
                                    }
                                }
                                
                            }                          
                            // Code, description and grouped data are attached only after all
                            // groups are processed; if a row throws midway, none of them are set.
                            _ParkingObj.ResposeCode = respCode;
                            _ParkingObj.Description = description;
                            _ParkingObj.data = Party;
                        }

                    }
                }
                else
                {
                    _ParkingObj.ResposeCode = respCode;
                    _ParkingObj.Description = description;
                }


            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown; _message receives an error XML string
                // from Helper.ErrorXml, and the caller receives _ParkingObj as it stood.
                ExceptionBAL.Exception(ex, _funName, _cntrlrName);

                _message = Helper.ErrorXml(ex.Message, _cntrlrName);
            }
            return _ParkingObj;
        }




        /// <summary>
        /// Same flow as the method above, but grouping and headers key on LocationName, and the
        /// result is a ParkingLocationResult holding a ParkingLocationEntity with parkingLocation
        /// headers. Bad ids or dates throw into the catch, and success without rows leaves the
        /// response code unset, as in the type method.
        /// </summary>
        public ParkingLocationResult GetParkingPermitsBetweenDatesParkingLocation(string companyId, string startDate, string endDate, string userId, string commandType, string key, string filterQuery)
        {
            string _message, _funName = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim(), _cntrlrName = this.ToString(), _appName = this.ToString(), _actName = this.ToString(), _fullerrormsg = string.Empty;
            int Count = 0;
            int TotalCount = 0;
            string TotSize = "";
            string Size = string.Empty;
            DataSet ds = new DataSet();
            DataSet dsPartyList = new DataSet();
            DataSet dsPartyDetails = new DataSet();
            DataSet UserRuleAccess = new DataSet();
            List<PartysCounts> lstpartys = new List<PartysCounts>();
            int index = 0;
            ParkingLocationResult _ParkingObj = new ParkingLocationResult();
            try
            {
                // Writes the same instance rule fields as the type method, so whichever of the two
                // runs last on this object decides their values.
                UserRuleAccess = Userdal.GetUserRuleAccess(Convert.ToInt32(userId));
                if (UserRuleAccess != null)
                {
                    foreach (DataRow user in UserRuleAccess.Tables[0].Rows)
                    {
                        if (Convert.ToInt32(user["RuleId_Fk"]) == (int)UserRules.SeeAssigned)
                        {
                            _seeAssigned = Convert.ToBoolean(user["Access"]);
                        }
                        else if (Convert.ToInt32(user["RuleId_Fk"]) == (int)UserRules.SeeUnassigned)
                        {
                            _seeUnassigned = Convert.ToBoolean(user["Access"]);
                        }
                        else if (Convert.ToInt32(user["RuleId_Fk"]) == (int)UserRules.SeeOthers)
                        {
                            _seeOthers = Convert.ToBoolean(user["Access"]);
                        }
                        else if (Convert.ToInt32(user["RuleId_Fk"]) == (int)UserRules.IsDirectDropOff)
                        {
                            _isDirectDropOff = Convert.ToBoolean(user["Access"]);
                        }
                        else if (Convert.ToInt32(user["RuleId_Fk"]) == (int)UserRules.Remove)
                        {
                            _remove = Convert.ToBoolean(user["Access"]);
                        }
                        else if (Convert.ToInt32(user["RuleId_Fk"]) == (int)UserRules.Edit)
                        {
                            _edit = Convert.ToBoolean(user["Access"]);
                        }
                    }
                }

                // Same data call and arguments as the type method; only the grouping below
                // differs.
                ds = dal.GetParkingPermitsBetweenDates(Convert.ToInt32(companyId), startDate.Replace('|', ' '), endDate.Replace('|', ' '), commandType, key, filterQuery);

                string respCode = ds.Tables["Table1"].Rows[index]["respcode"].ToString();
                string description = ds.Tables["Table1"].Rows[index]["description"].ToString();


                if (respCode == "1")
                {
                    dsPartyDetails = dal.GetCompanymaster(Convert.ToInt32(companyId));



                    // As in the type method, success with zero rows leaves ResposeCode and
                    // Description unset.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        DataTable tlb = new DataTable();
                        tlb = ds.Tables[0];
                        // The group key is still named PartyName but holds LocationName, so each
                        // group gathers the permits of one location.
                        var countQuery = (from res in tlb.AsEnumerable().GroupBy(it => new { PartyName = it["LocationName"] })                                            
                                          select res).ToList();


                        Count = ds.Tables[0].Rows.Count;                        
                        Size = tlb.AsEnumerable().Sum(k => k.Field<int>("Size")).ToString();
                        List<ParkingType> pat = new List<ParkingType>();

                        var Party = new ParkingLocationEntity();

                        // Sorted, distinct location names become the headers; entities are later
                        // matched to them on LocationName text.
                        var PartyHeader = ds.Tables[0].AsEnumerable().Select(dataRow => new { LocationName = dataRow.Field<string>("LocationName") })
                                         .OrderBy(jj => jj.LocationName).Distinct().ToList();

                        if (respCode == "1")
                        {
                            List<ParkingEntity> _ParkingEntity = new List<ParkingEntity>();
                            foreach (var Park in countQuery)
                            {
                                List<parkingLocation> _parkingType = new List<parkingLocation>();
                                var Summersize = Park.AsEnumerable().Sum(r => r.Field<int>("Size"));
                                var countname = Park.AsEnumerable().Count();                                
                                // Rows are mapped field by field exactly as in the type method, so
                                // the same column rules apply: DBNull in numeric or date columns
                                // throws, and dates use the 12-hour format.
                                foreach (var park in Park.AsEnumerable())
                                {                                    
                                    ParkingEntity pk = new ParkingEntity();
                                    pk.ParkingPermitId = Convert.ToInt32(park["ParkingPermitId"]);
                                    pk.FolioNo = park["FolioNo"].ToString();
                                    pk.FromDate = Convert.ToDateTime(park["FromDate"]).ToString("MM/dd/yyyy hh:mm tt");
                                    pk.ToDate = Convert.ToDateTime(park["ToDate"]).ToString("MM/dd/yyyy hh:mm tt");
                                    pk.Make = park["Make"].ToString();
                                    pk.Model = park["Model"].ToString();
                                    pk.Color = park["Color"].ToString();
                                    pk.Charged = Convert.ToDouble(park["Charged"]);
                                    pk.ParkingSpaceNo = park["ParkingSpaceNo"].ToString();
                                    pk.Notes = park["Notes"].ToString();
                                    pk.Status = Convert.ToInt32(park["Status"]);
                                    pk.CreatedBy = park["CreatedBy"].ToString();
                                    pk.CreatedDate = Convert.ToDateTime(park["CreatedDate"]).ToString("MM/dd/yyyy hh:mm tt");
                                    pk.ModifiedBy = park["ModifiedBy"].ToString();
                                    pk.ModifiedDate = Convert.ToDateTime(park["ModifiedDate"]).ToString("MM/dd/yyyy hh:mm tt");
                                    pk.FirstName = park["FirstName"].ToString();
                                    pk.LastName = park["LastName"].ToString();
                                    pk.PartyName = park["LastName"].ToString() + " " + park["FirstName"].ToString();
                                    pk.Email = park["Email"].ToString();
                                    pk.Phone = park["Phone"].ToString();
                                    pk.Barcode = park["Barcode"].ToString();
                                    pk.CommonId = park["commonId"].ToString();
                                    pk.CompanyId = Convert.ToInt32(park["CompanyId"]);
                                    pk.InternalNotes = park["InternalNotes"].ToString();
                                    pk.ParkingTypeId = Convert.ToInt32(park["ParkingTypeId"]);
                                    pk.PaymentOption = park["PaymentOption"].ToString();
                                    pk.TagNumber = park["TagNumber"].ToString();
                                    pk.Size = Convert.ToInt32(park["Size"]);
                                    pk.adultCount = Convert.ToInt32(park["adultCount"]);
                                    pk.childCount = Convert.ToInt32(park["childCount"].ToString());
                                    pk.luggageCount = Convert.ToInt32(park["luggageCount"]);
                                    pk.keyTagNumber = park["keyTagNumber"].ToString();
                                    pk.TransportTypeId = Convert.ToInt32(park["TransportTypeId"]);
                                    pk.ParkingLocationId = Convert.ToInt32(park["ParkingLocationId"]);
                                    pk.IsVechileDetails = Convert.ToBoolean(park["IsVechileDetails"].ToString() == "" ? 0 : park["IsVechileDetails"]);
                                    pk.taxAmount = Convert.ToDecimal(park["taxAmount"]);
                                    pk.AccountRefNumber = park["AccountRefNumber"].ToString();
                                    pk.ServiceTaxAmount = Convert.ToDecimal(park["ServiceTaxAmount"]);
                                    pk.discounttype = Convert.ToInt32(park["discounttype"]);
                                    pk.discountamount = Convert.ToDecimal(park["discountamount"]);
                                    pk.luggagecost = Convert.ToDecimal(park["luggagecost"]);
                                    pk.passengercost = Convert.ToDecimal(park["passengercost"]);
                                    pk.parkingcost = Convert.ToDecimal(park["parkingcost"]);
                                    pk.CommonId = park["CommonId"].ToString();
                                    pk.DailCode = park["DailCode"].ToString();
                                    pk.TotalCharge = Convert.ToDecimal(park["TotalCharge"]);
                                    pk.ParkingTypeName = park["ParkingTypeName"].ToString();
                                    pk.Cost = Convert.ToDecimal(park["Cost"]);
                                    pk.CostTypeId = Convert.ToInt32(park["CostTypeId"]);
                                    pk.CostTypeName = park["CostTypeName"].ToString();
                                    pk.TotalDays = park["TotalDays"].ToString();
                                    // A row counts under a header only if this text equals the
                                    // header name; a DBNull location becomes "" here while its
                                    // header value is null, so such rows join no header.
                                    pk.LocationName = park["LocationName"].ToString();
                                    pk.TDays = Convert.ToInt32(park["TDays"]);
                                    pk.THours = Convert.ToInt32(park["THours"]);
                                    pk.Checkscan = Convert.ToBoolean(park["Checkscan"]);
                                    pk.Activity = park["Activity"].ToString();
                                    pk.couponCode = park["couponCode"].ToString();
                                    pk.couponAmount = Convert.ToDecimal(park["couponAmount"]);                                  
                                    // Counts pairs the row's ParkingTypeName with the count and
                                    // size sum of its location group, e.g. a Valet row in a
                                    // location group of 4 rows sized 6 in total gets "Valet 4(6)".
                                    pk.Counts = park["ParkingTypeName"].ToString() + " " + countname.ToString() + "(" + Summersize.ToString() + ")";
                                    pk.PaymentOptionId = park["PaymentOption"].ToString() == "Credit" ? "56" : park["PaymentOption"].ToString() == "Cash" ? "57" : park["PaymentOption"].ToString() == "Collect@PickUp" ? "58" : park["PaymentOption"].ToString() == "COMPLIMENTARY" ? "-1" : "55";

                                    _ParkingEntity.Add(pk);


                                    List<ParkingEntity> _dataparking = new List<ParkingEntity>();
                                    List<parkingLocation> _dataParkingType = new List<parkingLocation>();

                                    // Same per-row rebuild as above, now per location: e.g. a
                                    // location North with 2 permits sized 1 and 3 gets the header
                                    // "North 2(4)".
                                    foreach (var ParkName in PartyHeader)
                                    {
                                        parkingLocation _data = new parkingLocation();
                                        _data.Parkings = ParkName.LocationName;
                                        _dataparking = _ParkingEntity.Where(j => j.LocationName == _data.Parkings).ToList();
                                        TotalCount = _dataparking.Count();

                                        if (TotalCount > 0)
                                        {
                                            TotSize = _dataparking.Sum(kk => kk.Size).ToString();
                                            _data.ParkingHeader = ParkName.LocationName + " " + TotalCount.ToString() + "(" + TotSize + ")";
                                            _data.ParkingList = _dataparking;
                                            _dataParkingType.Add(_data);

                                        }

                                    }
                                    // As above, TotalCount is the count for the last location in
                                    // header order, so Party is updated only once that location
                                    // has entities.
                                    if (TotalCount > 0)
                                    {
                                        _parkingType = _dataParkingType;
                                        Party.ParkingType = _parkingType;
                                        Party.PartyAllcounts = Count.ToString() + "(" + Size + ")";
                                    }
                                }

                            }
                            // Set only after every location group is mapped, as in the type
                            // method.
                            _ParkingObj.ResposeCode = respCode;
                            _ParkingObj.Description = description;
                            _ParkingObj.data = Party;
                        }

                    }
                }
                else
                {
                    _ParkingObj.ResposeCode = respCode;
                    _ParkingObj.Description = description;
                }

            }
            catch (Exception ex)
            {
                // Logged and not rethrown, as in the type method; the partly filled
                // ParkingLocationResult is returned.
                ExceptionBAL.Exception(ex, _funName, _cntrlrName);

                _message = Helper.ErrorXml(ex.Message, _cntrlrName);
            }
            return _ParkingObj;
        }



    }


   
}
