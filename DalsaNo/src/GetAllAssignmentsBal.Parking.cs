/*
 * Validates and applies changes to parking permits, looks up the lists a client needs to fill
 * parking and vehicle forms, sends texts to permit holders, keeps saved parking filters, and
 * records payments, including card charges through the Stripe library. Almost every method calls
 * one `dal` method that returns a DataSet and copies its rows into a result object. Response codes
 * follow one pattern: "1" for success, "117" for an empty list, and "101" for validation or
 * exception failures, while several methods pass through the respcode and description from the
 * first row of the "Table" table. Both the bulk update and the color list read the same App_Data
 * XML color file, so the names clients are offered are the names the update accepts. A card
 * payment must run in a set order: create a token, then a customer, then a charge, and only after
 * the charge succeeds record status, details, history and a party note.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ShuttleQEntities;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        /// <summary>
        /// Parking Bulk Update
        /// </summary>
        /// <param name="bulkUpdate"></param>
        /// <returns>Parking Bulk Update Result</returns>
        public ParkingBulkUpdateResult ParkingBulkUpdate(ParkBulkUpdate bulkUpdate, string deviceType, string key)
        {

            // Method and ClassName are captured up front so the catch block can pass them to
            // ExceptionBAL when it logs.
            string Method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string ClassName = this.ToString();
            string errormsg = string.Empty;
            var result = new ParkingBulkUpdateResult();

            try
            {
                // Vehicle fields are validated only when chkVehicle is set. Each check below is
                // skipped when its field is the empty string, but a null value is not equal to ""
                // and so goes on to the lookup.
                if (bulkUpdate.chkVehicle == true)
                {
                    if (bulkUpdate.CarMake != "")
                    {
                        // Any row in the first table counts as a match for the make name. Zero
                        // rows stops the whole bulk update with "101" before any permit is
                        // touched.
                        var makes = dal.GetVehicleDetailsByName(bulkUpdate.CarMake, "MAKEBYMAKENAME");
                        if (makes.Tables[0].Rows.Count == 0)
                        {
                            result.ResposeCode = "101";
                            result.Description = "No Vehicle Make found with name " + bulkUpdate.CarMake;
                            return result;
                        }
                    }

                    if (bulkUpdate.CarModel != "")
                    {
                        // Model names are validated on their own, by name only, with no check that
                        // the model belongs to the requested make.
                        var models = dal.GetVehicleDetailsByName(bulkUpdate.CarModel, "MODELBYMODELNAME");

                        if (models.Tables[0].Rows.Count == 0)
                        {
                            result.ResposeCode = "101";
                            result.Description = "No Vehicle Models found with name " + bulkUpdate.CarModel;
                            return result;
                        }
                    }

                    // Colors are not looked up through dal; they are checked against the XML file
                    // that GetvehicleColors also reads.
                    if (bulkUpdate.CarColor != "")
                    {
                        var color = "";
                        string path = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath;
                        System.Xml.XmlDocument Doc = new System.Xml.XmlDocument();
                        // Loading fails with an exception if the file is missing or malformed, and
                        // the outer catch turns that into a "101" result.
                        Doc.Load(path + "/App_Data/VehicleColors.xml");
                        System.Xml.XmlNodeReader reader = new System.Xml.XmlNodeReader(Doc);
                        DataSet infoset = new DataSet();
                        // ReadXml infers tables from the XML structure, and the first inferred
                        // table is expected to hold one row per color with a Name column.
                        infoset.ReadXml(reader);
                        reader.Close();
                        if (infoset.Tables[0].Rows.Count > 0)
                        {
                            // Both sides are trimmed, and the comparison is case-sensitive. For
                            // example, a file entry "Red " matches input "Red", and
                            // SingleOrDefault returns the untrimmed "Red ". If two entries trim to
                            // the same name, SingleOrDefault throws and the catch returns "101".
                            // If nothing matches, it returns null.
                            color = infoset.Tables[0].AsEnumerable().Where(r => r.Field<string>("Name").ToString().Trim() == bulkUpdate.CarColor.ToString().Trim()).Select(r => r.Field<string>("Name")).SingleOrDefault();
                            if (color == null)
                            {
                                result.ResposeCode = "101";
                                result.Description = "No Vehicle color found with name " + bulkUpdate.CarColor;
                                return result;
                            }

                        }
                        else
                        {
                            // An empty color table means no input can pass, so the request is
                            // rejected with a message that does not depend on the submitted color.
                            result.ResposeCode = "101";
                            result.Description = "No Vehicle color found! Please contact Administartor";
                            return result;
                        }
                    }
                }

                

                // The stored permits are read so that a change to only one of the two dates can be
                // checked against the other date already saved on each selected permit.
                var DateTimeCheck = dal.GetParkingPermitsByIds(bulkUpdate.CompanyId, bulkUpdate.ParkingIds, key);

                for (var i = 0; i < DateTimeCheck.Tables[0].Rows.Count; i++)
                {
                    // When only the park-in date changes, it must not fall after any selected
                    // permit's existing park-out date. The first offending row rejects the whole
                    // batch, so no permit is updated.
                    if (bulkUpdate.chkFromDate == true && bulkUpdate.chkToDate == false && Convert.ToDateTime(bulkUpdate.FromDate) > Convert.ToDateTime(DateTimeCheck.Tables[0].Rows[i]["ToDate"]))
                    {
                        result.ResposeCode = "101";
                        result.Description = "Please check the Park-In date is higher than the Park-Out Date! ";
                        return result;
                    }

                    // This mirrors the previous check. When only the park-out date changes, it
                    // must not fall before any selected permit's existing park-in date.
                    if (bulkUpdate.chkToDate == true && bulkUpdate.chkFromDate == false && Convert.ToDateTime(bulkUpdate.ToDate) < Convert.ToDateTime(DateTimeCheck.Tables[0].Rows[i]["FromDate"]))
                    {
                        result.ResposeCode = "101";
                        result.Description = "Please check the Park-Out date is less than the Park-In Date! ";
                        return result;
                    }
                }

                // When both dates change, the loop above skips its checks because each condition
                // needs the other flag to be false. The only comparison is then between the two
                // new dates.
                if (bulkUpdate.chkFromDate == true && bulkUpdate.chkToDate == true && Convert.ToDateTime(bulkUpdate.FromDate) > Convert.ToDateTime(bulkUpdate.ToDate))
                {
                    result.ResposeCode = "101";
                    result.Description = "Please check the Park-In date is higher than the Park-Out Date! ";
                    return result;
                }

                // A value of -1 is treated the same as an unchecked box. In either case the field
                // is sent as null instead of a numeric string.
                var ParkingType = (bulkUpdate.chkParkingType == false || bulkUpdate.ParkingTypeId == -1) ? null : bulkUpdate.ParkingTypeId.ToString();
                var ParkingLoc = (bulkUpdate.chkParkingLoc == false || bulkUpdate.ParkingLocId == -1) ? null : bulkUpdate.ParkingLocId.ToString();
                // Every field is sent either with its new value or as null when its checkbox is
                // off, so one dal call can carry any mix of changes.
                var fromDate = (bulkUpdate.chkFromDate == true) ? bulkUpdate.FromDate : null;
                var toDate = (bulkUpdate.chkToDate == true) ? bulkUpdate.ToDate : null;

                var keyTag = (bulkUpdate.chkKeytag == true) ? bulkUpdate.Keytag : null;
                var ConfirmationNo = (bulkUpdate.chkConfirmationNo == true) ? bulkUpdate.ConfirmationNo : null;
                var ParkingSpace = (bulkUpdate.chkParkingSpace == true) ? bulkUpdate.ParkingSpace : null;
                var intnotes = (bulkUpdate.chkIntNotes == true) ? bulkUpdate.InternalNotes : null;
                var extnotes = (bulkUpdate.chkExtNotes == true) ? bulkUpdate.ExternalNotes : null;

                // One chkVehicle flag gates all four vehicle fields together. When it is set, an
                // empty make, model or color is sent as "" and not as null, because the validation
                // above skipped it.
                var CarMake = (bulkUpdate.chkVehicle == true) ? bulkUpdate.CarMake : null;
                var CarModel = (bulkUpdate.chkVehicle == true) ? bulkUpdate.CarModel : null;
                var CarColor = (bulkUpdate.chkVehicle == true) ? bulkUpdate.CarColor : null;
                var Tag = (bulkUpdate.chkVehicle == true) ? bulkUpdate.CarTagNumber : null;

                // The returned DataSet is not read. Success is reported as soon as this call
                // returns without throwing.
                DataSet DsbulkUpdate = dal.ParkingBulkUpdate(bulkUpdate.CompanyId, bulkUpdate.ParkingIds, ParkingType, ParkingLoc, fromDate, toDate, keyTag, ParkingSpace, ConfirmationNo,intnotes, extnotes, CarMake,
                                                               CarModel, CarColor, Tag, bulkUpdate.ModifiedBy, bulkUpdate.CompanyKey);
                result.ResposeCode = "1";
                result.Description = "Success";

            }
            catch (Exception ex)
            {
                // Any exception is logged with the method and class name, and the caller receives
                // "101".
                ExceptionBAL.Exception(ex, Method, ClassName);
                errormsg = Helper.ErrorXml(ex.Message, ClassName);
                result.ResposeCode = "101";
                result.Description = "Authorization failed ";
            }

            return result;
        }

        /// <summary>
        /// Parking Delete
        /// </summary>
        /// <param name="parkingIds"></param>
        /// <param name="companyId"></param>
        /// <param name="status"></param>
        /// <param name="userName"></param>
        /// <param name="commandType"></param>
        /// <returns>Parking Delete Result</returns>
        public ParkingDeleteResult ParkingDelete(string parkingIds, int companyId, int status, string userName, string commandType, string key)
        {

            string Method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string ClassName = this.ToString();
            string errormsg = string.Empty;
            var result = new ParkingDeleteResult();

            try
            {
                // ParkingDelete and ParkingCancel make the same dal call. Whether rows are
                // cancelled or deleted depends on the commandType and status the caller supplies.
                // The first row of "Table" supplies the reply; if that table or row is missing,
                // the exception ends in the "101" branch.
                DataSet ds = dal.ParkingCancelOrDelete(parkingIds, companyId, status, userName, commandType, key);
                result.ResposeCode = ds.Tables["Table"].Rows[0]["respcode"].ToString();
                result.Description = ds.Tables["Table"].Rows[0]["description"].ToString();

            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, Method, ClassName);
                errormsg = Helper.ErrorXml(ex.Message, ClassName);
                result.ResposeCode = "101";
                result.Description = "Authorization failed ";
            }

            return result;
        }

        /// <summary>
        /// Parking Cancel
        /// </summary>
        /// <param name="parkingIds"></param>
        /// <param name="companyId"></param>
        /// <param name="status"></param>
        /// <param name="userName"></param>
        /// <param name="commandType"></param>
        /// <returns>Parking Delete Result</returns>
        public ParkingDeleteResult ParkingCancel(string parkingIds, int companyId, int status, string userName, string commandType, string key)
        {

            string Method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string ClassName = this.ToString();
            string errormsg = string.Empty;
            var result = new ParkingDeleteResult();

            try
            {
                // The caller's commandType and status decide that this call cancels, because the
                // dal call is identical to the one in ParkingDelete.
                DataSet ds = dal.ParkingCancelOrDelete(parkingIds, companyId, status, userName, commandType, key);
                result.ResposeCode = ds.Tables["Table"].Rows[0]["respcode"].ToString();
                result.Description = ds.Tables["Table"].Rows[0]["description"].ToString();

            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, Method, ClassName);
                errormsg = Helper.ErrorXml(ex.Message, ClassName);
                result.ResposeCode = "101";
                result.Description = "Authorization failed ";
            }

            return result;
        }

        /// <summary>
        /// Get Parking Packages
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <param name="Key"></param>
        /// <returns>Parking Packages List</returns>
        public ParkingPackage GetParkingPackages(int CompanyId, string Key)
        {
            string Method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string ClassName = this.ToString();
            string errormsg = this.ToString();
            string userName = this.ToString();
            string FilterName = string.Empty;
            var result = new ParkingPackage();
            DataSet dsParking = new DataSet();
            DataSet dslocation = new DataSet();
            Paydata objpayment = new Paydata();
            List<PaymetTypes> lstPaymenttype = new List<PaymetTypes>();
            List<PackageEntity> lstpackage = new List<PackageEntity>();
            DataSet dsCustomers = new DataSet();

            try
            {
                // Packages are read for the company only; each row of the first table becomes one
                // PackageEntity.
                dsParking = dal.GetParkingPackages(CompanyId);


                // An empty first table gives "117" and leaves data unset, so callers should check
                // the code before reading the list.
                if (dsParking.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsParking.Tables[0];
                    var QueryResultList = dt.AsEnumerable();

                    foreach (DataRow drow in QueryResultList)
                    {
                        var PackageInfo = new PackageEntity();
                        // DataRow.ToString returns "" for DBNull, and Convert.ToInt32("") throws
                        // FormatException. A null id or status therefore aborts the whole list.
                        PackageInfo.PackageId = Convert.ToInt32(drow["ParkingTypeId_Pk"].ToString());
                        PackageInfo.Name = drow["Name"].ToString();
                        PackageInfo.Status = Convert.ToInt32(drow["Status"].ToString());
                        lstpackage.Add(PackageInfo);

                    }
                    result.data = lstpackage;
                    result.ResposeCode = "1";
                    result.Description = "Sucess";
                }

                else
                {
                    result.ResposeCode = "117";
                    result.Description = "No Records Found";
                }

            }
            catch (Exception ex)
            {
                // This catch only logs and sets no response code, so the caller gets the result as
                // it stood when the exception occurred.
                ExceptionBAL.Exception(ex, Method, ClassName);
                errormsg = Helper.ErrorXml(ex.Message, ClassName);
            }
            return result;
        }

        /// <summary>
        /// Get Parking Package Locations
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="Key"></param>
        /// <returns>Parking Package Locations List</returns>
        public ParkingPackageLocation GetParkingLocation(int packageId, string Key)
        {
            string Method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string ClassName = this.ToString();
            string errormsg = this.ToString();
            string userName = this.ToString();
            string FilterName = string.Empty;
            var result = new ParkingPackageLocation();
            DataSet dsParking = new DataSet();
            List<PackageLocationEntity> lstpackageLocation = new List<PackageLocationEntity>();
            DataSet dsCustomers = new DataSet();

            try
            {
                // Locations are filtered by package id alone, and each row carries both the lot id
                // and the package id it belongs to.
                dsParking = dal.GetParkingLocationsByPackageId(packageId);


                if (dsParking.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsParking.Tables[0];
                    var QueryResultList = dt.AsEnumerable();

                    foreach (DataRow drow in QueryResultList)
                    {
                        var PackageInfo = new PackageLocationEntity();
                        PackageInfo.ParkingLocationId = Convert.ToInt32(drow["ParkingLotId_Pk"].ToString());
                        PackageInfo.ParkingPackageId = Convert.ToInt32(drow["ParkingPackageId_Fk"].ToString());
                        PackageInfo.ParkingLocationName = drow["ParkingLocationName"].ToString();
                        // ParkingTypeName is filled from the ParkingPackageName column, so it
                        // holds the package's name.
                        PackageInfo.ParkingTypeName = drow["ParkingPackageName"].ToString();

                        lstpackageLocation.Add(PackageInfo);

                    }
                    result.data = lstpackageLocation;
                    result.ResposeCode = "1";
                    result.Description = "Sucess";
                }

                else
                {
                    result.ResposeCode = "117";
                    result.Description = "No Records Found";
                }

            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, Method, ClassName);
                errormsg = Helper.ErrorXml(ex.Message, ClassName);
            }
            return result;
        }

        /// <summary>
        /// Get Vehicle Makes
        /// </summary>
        /// <param name="commandType"></param>
        /// <param name="Key"></param>
        /// <returns>Vehicle Make List</returns>
        public ParkingMake GetvehicleMakes(string commandType, string Key)
        {
            string Method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string ClassName = this.ToString();
            string errormsg = this.ToString();
            string userName = this.ToString();
            string FilterName = string.Empty;
            var result = new ParkingMake();
            DataSet dsMakes = new DataSet();
            List<VehcileMake> lstVehicles = new List<VehcileMake>();

            try
            {
                // commandType is passed straight to dal and decides which makes come back. Each
                // row must have integer MakeId_Pk and Status values.
                dsMakes = dal.GetVehicleMakes(commandType);

                if (dsMakes.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsMakes.Tables[0];
                    var QueryResultList = dt.AsEnumerable();

                    foreach (DataRow drow in QueryResultList)
                    {
                        var VehcileDetails = new VehcileMake();
                        VehcileDetails.MakeId = Convert.ToInt32(drow["MakeId_Pk"].ToString());
                        VehcileDetails.Status = Convert.ToInt32(drow["Status"].ToString());
                        VehcileDetails.Name = drow["Name"].ToString();
                        lstVehicles.Add(VehcileDetails);

                    }
                    result.data = lstVehicles;
                    result.ResposeCode = "1";
                    result.Description = "Sucess";
                }

                else
                {
                    result.ResposeCode = "117";
                    result.Description = "No Records Found";
                }

            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, Method, ClassName);
                errormsg = Helper.ErrorXml(ex.Message, ClassName);
            }
            return result;
        }

        /// <summary>
        /// Get Vehicle Models
        /// </summary>
        /// <param name="makeId"></param>
        /// <param name="commandType"></param>
        /// <param name="Key"></param>
        /// <returns>Vehicle Model List</returns>
        public ParkingModel GetvehicleModels(int makeId, string commandType, string Key)
        {
            string Method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string ClassName = this.ToString();
            string errormsg = this.ToString();
            string userName = this.ToString();
            string FilterName = string.Empty;
            var result = new ParkingModel();
            DataSet dsModels = new DataSet();
            List<VehcileModel> lstVehicles = new List<VehcileModel>();

            try
            {
                // Models are fetched for one make id, and MakeId_Fk from each row is copied so the
                // client can match each model to its make.
                dsModels = dal.GetVehicleModels(makeId, commandType);

                if (dsModels.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dsModels.Tables[0];
                    var QueryResultList = dt.AsEnumerable();

                    foreach (DataRow drow in QueryResultList)
                    {
                        var VehcileDetails = new VehcileModel();
                        VehcileDetails.ModelId = Convert.ToInt32(drow["ModelId_Pk"].ToString());
                        VehcileDetails.MakeId = Convert.ToInt32(drow["MakeId_Fk"].ToString());
                        VehcileDetails.Name = drow["Name"].ToString();
                        lstVehicles.Add(VehcileDetails);

                    }
                    result.data = lstVehicles;
                    result.ResposeCode = "1";
                    result.Description = "Sucess";
                }

                else
                {
                    result.ResposeCode = "117";
                    result.Description = "No Records Found";
                }

            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, Method, ClassName);
                errormsg = Helper.ErrorXml(ex.Message, ClassName);
            }
            return result;
        }

        /// <summary>
        /// Get Vehicle Colors
        /// </summary>
        /// <param name="key"></param>
        /// <returns>Vehicle color List</returns>
        public ParkingvechileColors GetvehicleColors(string key)
        {
            var result = new ParkingvechileColors();
            string Method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string ClassName = this.ToString();
            string errormsg = string.Empty;

            try
            {
                var color = "";
                // The color list comes from the same XML file that ParkingBulkUpdate checks names
                // against. Besides Name, each row here must have ColorId and Status columns; if
                // either is missing, indexing throws and the catch only logs.
                string path = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath;
                System.Xml.XmlDocument Doc = new System.Xml.XmlDocument();
                Doc.Load(path + "/App_Data/VehicleColors.xml");
                System.Xml.XmlNodeReader reader = new System.Xml.XmlNodeReader(Doc);
                DataSet infoset = new DataSet();
                infoset.ReadXml(reader);
                reader.Close();

                if (infoset.Tables[0].Rows.Count > 0)
                {
                    List<VehcileColor> lstcolors = new List<VehcileColor>();
                    DataTable dt = infoset.Tables[0];
                    var QueryResultList = dt.AsEnumerable();

                    foreach (DataRow drow in QueryResultList)
                    {
                        var VehcileDetails = new VehcileColor();
                        VehcileDetails.ColorId = Convert.ToInt32(drow["ColorId"].ToString());
                        VehcileDetails.Status = Convert.ToInt32(drow["Status"].ToString());
                        VehcileDetails.ColorName = drow["Name"].ToString();
                        lstcolors.Add(VehcileDetails);

                    }
                    result.data = lstcolors;
                    result.ResposeCode = "1";
                    result.Description = "Sucess";
                }

                else
                {
                    result.ResposeCode = "117";
                    result.Description = "No Records Found";
                }

            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, Method, ClassName);
                errormsg = Helper.ErrorXml(ex.Message, ClassName);
            }
            return result;
        }

        /// <summary>
        /// Send Parking Message
        /// </summary>
        /// <param name="parkingRequest"></param>
        /// <param name="message"></param>
        /// <param name="companyId"></param>
        /// <param name="deviceType"></param>
        /// <param name="key"></param>
        /// <param name="userName"></param>
        /// <returns>Parking Message Result</returns>
        public PartymessageResult SendParkngMessage(List<ParkingRequest> parkingRequest, string message, string companyId, string deviceType, string key, string userName)
        {
            string Method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string ClassName = this.ToString();
            string errormsg = this.ToString();
            string userName1 = this.ToString();
            string FilterName = string.Empty;
            var strResult = "";
            DataSet dsPackages = new DataSet();
            var result = new PartymessageResult();

            try
            {
                // Only "%20" is decoded, so "Car%20ready" becomes "Car ready", while any other
                // percent sequence is left as it is.
                message = message.Replace("%20", " ");
                foreach (ParkingRequest parking in parkingRequest)
                {
                    // One send is made per request, with the phone number followed by a comma and
                    // the permit id attached. If a send throws, the remaining recipients are
                    // skipped, messages already sent stay sent, and no success code is set.
                    Helper.SendMessageBandWidth(parking.PhoneNumber + ",", message, parking.ParkingId, "0", companyId, userName, "TEXT", "MESSAGE");


                }
                // The success code is reached only after every recipient in the list has been sent
                // to without an exception.
                result.ResposeCode = "1";
                result.Description = "Parking Message sent successfully";

            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, Method, ClassName);
                errormsg = Helper.ErrorXml(ex.Message, ClassName);
            }
            return result;
        }

        /// <summary>
        /// Get Parking Filter LookUp Data
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <param name="Key"></param>
        /// <param name="UserId"></param>
        /// <returns>Parking Filter Result</returns>
        public ParkingFilterResult GetParkingFilterLookUpData(int CompanyId, string Key, int UserId)
        {
            string Method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string ClassName = this.ToString();
            string errormsg = this.ToString();
            string userName = this.ToString();
            string FilterName = string.Empty;
            ParkingFilterResult result = new ParkingFilterResult();
            List<ParkingFilterData> lstfilter = new List<ParkingFilterData>();
            try
            {
                // The dal result has two tables: "Table" holds respcode and description, and
                // "Table1" holds the user's saved filters.
                var ds = dal.GetParkingFilterLookUpData(CompanyId, Key, UserId);
                var RespCode = ds.Tables["Table"].Rows[0]["respcode"].ToString();
                var Description = ds.Tables["Table"].Rows[0]["description"].ToString();
                // Filter rows are read only when the procedure reports "1". Any other code and its
                // description are passed through unchanged.
                if (RespCode == "1")
                {
                    if (ds.Tables["Table1"].Rows.Count > 0)
                    {
                        foreach (DataRow drow in ds.Tables["Table1"].Rows)
                        {
                            var FilterData = new ParkingFilterData();
                            FilterData.UserId = Convert.ToInt32(drow["Userid_Fk"].ToString());
                            FilterData.CompanyId = Convert.ToInt32(drow["CompanyId_Fk"].ToString());
                            FilterData.FilterName = (drow["FilterName"].ToString());
                            FilterData.CreatedBy = (drow["CreatedBy"].ToString());
                            // Convert.ToBoolean of a string accepts "True" or "False" in any case,
                            // which is how a boolean DataRow value prints. A value such as "1" or
                            // DBNull ("") throws FormatException.
                            FilterData.Active = Convert.ToBoolean(drow["Active"].ToString());
                            FilterData.Cancel = Convert.ToBoolean(drow["Cancel"].ToString());
                            FilterData.Willcall = Convert.ToBoolean(drow["WillCall"].ToString());
                            lstfilter.Add(FilterData);
                        }
                        result.FilterData = lstfilter;
                        result.ResposeCode = RespCode;
                        result.Description = Description;
                    }
                    else
                    {
                        // A "1" from the procedure with an empty "Table1" is turned into "117", so
                        // a successful call can still report no records.
                        result.ResposeCode = "117";
                        result.Description = "No Records found";
                    }
                }
                else
                {
                    result.ResposeCode = RespCode;
                    result.Description = Description;
                }


            }
            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, Method, ClassName);
                errormsg = Helper.ErrorXml(ex.Message, ClassName);
            }
            return result;
        }

        /// <summary>
        /// Insert Parking Filter LookUp
        /// </summary>
        /// <param name="FilterData"></param>
        /// <param name="Key"></param>
        /// <returns>Result Entity</returns>
        public Result InsertParkingFilterLookUp(ParkingFilterData FilterData, string Key)
        {
            Result result = new Result();
            // Unlike most methods here, this one has no try/catch, so any dal failure or missing
            // "Table" row reaches the caller as an exception.
            var ds = dal.InsertParkingFilterData(FilterData.UserId, FilterData.CompanyId, FilterData.FilterName, FilterData.CreatedBy, FilterData.Active, FilterData.Cancel, FilterData.Willcall, Key);
            var RespCode = ds.Tables["Table"].Rows[0]["respcode"].ToString();
            var Description = ds.Tables["Table"].Rows[0]["description"].ToString();
            result.ResposeCode = RespCode;
            result.Description = Description;

            return result;
        }

        /// <summary>
        /// Update Parking Filter LookUp
        /// </summary>
        /// <param name="FilterData"></param>
        /// <param name="Key"></param>
        /// <returns>Result Entity</returns>
        public Result UpdateParkingFilterLookUp(ParkingFilterData FilterData, string Key)
        {
            Result result = new Result();
            // Update sends the same seven filter fields as insert and returns the procedure's
            // first-row code and description unchanged. It also has no try/catch.
            var ds = dal.UpdateParkingFilterData(FilterData.UserId, FilterData.CompanyId, FilterData.FilterName, FilterData.CreatedBy, FilterData.Active, FilterData.Cancel, FilterData.Willcall, Key);
            var RespCode = ds.Tables["Table"].Rows[0]["respcode"].ToString();
            var Description = ds.Tables["Table"].Rows[0]["description"].ToString();
            result.ResposeCode = RespCode;
            result.Description = Description;

            return result;
        }

        /// <summary>
        /// Delete Parking Filter LookUp
        /// </summary>
        /// <param name="FilterData"></param>
        /// <param name="Key"></param>
        /// <returns>Result entity</returns>
        public Result DeleteParkingFilterLookUp(ParkingFilterData FilterData, string Key)
        {
            Result result = new Result();
            // Delete sends only the user, company and filter name, plus the key. The flag and
            // creator fields of FilterData are not sent.
            var ds = dal.DeleteParkingFilterData(FilterData.UserId, FilterData.CompanyId, FilterData.FilterName, Key);
            var RespCode = ds.Tables["Table"].Rows[0]["respcode"].ToString();
            var Description = ds.Tables["Table"].Rows[0]["description"].ToString();
            result.ResposeCode = RespCode;
            result.Description = Description;

            return result;
        }

        /// <summary>
        /// Parking Credit Card Payment
        /// </summary>
        /// <param name="PaymentOption"></param>
        /// <param name="StripePayodj"></param>
        /// <param name="UniqueCode"></param>
        /// <param name="CompanyId"></param>
        /// <param name="DeviceType"></param>
        /// <param name="UserName"></param>
        /// <param name="Key"></param>
        /// <returns>Credit Card Payment Result</returns>
        public CreditCardPaymentResult ParkingCreditCardPayment(string PaymentOption, StripePaymentDetails StripePayodj, string UniqueCode, string CompanyId, string DeviceType, string UserName, string Key)
        {

            string Method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string ClassName = this.ToString();
            string Errormsg = this.ToString();
            string userName = this.ToString();
            string FilterName = string.Empty;
            DataSet dsCards = new DataSet();
            int count = 0;
            CreditCardPaymentResult objresult = new CreditCardPaymentResult();
            try
            {
                // A card charge is attempted only when the option is "56". Any other value returns
                // the result with no response code set.
                if (PaymentOption == "56")
                {
                    // The secret key is read from the second row of the company's "Stripe"
                    // settings, so this depends on the order in which those rows come back.
                    var appsettings = dal.GetAppSettings(Convert.ToInt32(CompanyId), "Stripe");
                    var ApiPublickey = appsettings.Tables[0].Rows[0]["Value"].ToString();
                    var ApiSecretyKey = appsettings.Tables[0].Rows[1]["Value"].ToString();
                    var ParkingInfo = dal.GetParkingPemritByBarcode(UniqueCode, CompanyId, Key);
                    // The amount charged comes from the permit's TotalCharge value, not from the
                    // client. If no permit matches the barcode, reading row 0 throws and the catch
                    // returns "101".
                    decimal chargeAmount = Convert.ToDecimal(ParkingInfo.Tables[0].Rows[0]["TotalCharge"].ToString());
                    // StripeConfiguration is static, so this sets the library-wide key that the
                    // token, customer and charge services below use.
                    Stripe.StripeConfiguration.SetApiKey(ApiSecretyKey);
                    // The raw card details are turned into a single-use Stripe token. The expiry
                    // strings must parse as integers, or the conversion throws before any call to
                    // Stripe.
                    var tokenOptions = new Stripe.TokenCreateOptions
                    {
                        Card = new Stripe.CreditCardOptions()
                        {
                            Number = StripePayodj.CreditCardNo,
                            ExpYear = Convert.ToInt64(StripePayodj.ExpYear),
                            ExpMonth = Convert.ToInt64(StripePayodj.ExpMonth),
                            Cvc = StripePayodj.Cvv
                        }
                    };
                    var tokenService = new Stripe.TokenService();
                    Stripe.Token stripeToken = tokenService.Create(tokenOptions);
                    if (stripeToken.Id != null)
                    {
                        var CustomerService = new Stripe.CustomerService();
                        var chargeService = new Stripe.ChargeService();
                        // A new Stripe customer is created for each payment with the token as its
                        // source, and the charge is then made against that customer.
                        var customer = CustomerService.Create(new Stripe.CustomerCreateOptions
                        {
                            Email = StripePayodj.Email,
                            SourceToken = stripeToken.Id,
                        });

                        var charge = chargeService.Create(new Stripe.ChargeCreateOptions
                        {
                            Amount = Convert.ToInt64(chargeAmount * 100),
                            Description = "Mobile Parking Charge",
                            Currency = StripePayodj.Currency,
                            CustomerId = customer.Id,
                        });

                        // Only a "succeeded" charge leads to anything being recorded. Any other
                        // status returns the result with no response code.
                        if (charge.Status == "succeeded")
                        {
                            var DfltParkingStatus = ParkingInfo.Tables[0].Rows[0]["Status"].ToString();
                            // From this point the card has already been charged. An exception in
                            // any of the recording steps below is reported as "101" but does not
                            // undo the charge.
                            dsCards = dal.UpdateParkingPaymentStatus(PaymentOption, UniqueCode, DfltParkingStatus, "", CompanyId, UserName, Key);
                            var respCode = dsCards.Tables["Table"].Rows[count]["respcode"].ToString();
                            var description = dsCards.Tables["Table"].Rows[count]["description"].ToString();

                            // Inside this branch PaymentOption is already "56", so the payment
                            // details row is inserted on every successful charge. It stores the
                            // card's last four digits and the Stripe charge id.
                            if (PaymentOption == "56")
                            {

                                var ds1 = dal.InsertPaymentDetails(0, Convert.ToInt32(PaymentOption), Convert.ToDecimal(ParkingInfo.Tables[0].Rows[0]["TotalCharge"].ToString()), Convert.ToInt32(CompanyId), UserName,
                                ParkingInfo.Tables[0].Rows[0]["FirstName"].ToString(), ParkingInfo.Tables[0].Rows[0]["LastName"].ToString(), ParkingInfo.Tables[0].Rows[0]["Phone"].ToString(), ParkingInfo.Tables[0].Rows[0]["Email"].ToString(),
                                charge.PaymentMethodDetails.Card.Last4, charge.Id, "", Convert.ToInt32(ParkingInfo.Tables[0].Rows[0]["ParkingPermitId_Pk"]));
                            }

                            // The option code maps to a label: "56" gives Credit, "55" Account,
                            // "57" Cash, and anything else Collect@PickUp. In this method only
                            // Credit can occur.
                            var PmtType = PaymentOption == "56" ? "Credit" : PaymentOption == "55" ? "Account" : PaymentOption == "57" ? "Cash" : "Collect@PickUp";
                            // The history row takes the amounts that make up the bill from the
                            // permit's Charged, taxAmount, ServiceTaxAmount and passengercost
                            // columns. The other amount fields are fixed at zero.
                            var ds2 = dal.InsertPaymentTransactionHistory(0, UserName, "P", PmtType, Convert.ToInt32(CompanyId), charge.PaymentMethodDetails.Card.Last4, "0",
                            Convert.ToDecimal(ParkingInfo.Tables[0].Rows[0]["Charged"].ToString()), Convert.ToInt32(PaymentOption), 0.0m, Convert.ToDecimal(ParkingInfo.Tables[0].Rows[0]["taxAmount"].ToString()),
                             Convert.ToDecimal(ParkingInfo.Tables[0].Rows[0]["ServiceTaxAmount"].ToString()), 0.0m, Convert.ToDecimal(ParkingInfo.Tables[0].Rows[0]["passengercost"].ToString()),
                              Convert.ToDecimal("0.00"), Convert.ToInt32(ParkingInfo.Tables[0].Rows[0]["ParkingPermitId_Pk"].ToString()));


                            // Formatting with "0.00" and parsing back gives two decimal places, so
                            // 12.5 prints as "12.50" in the message.
                            decimal Amounts = Convert.ToDecimal(chargeAmount.ToString("0.00"));
                            var message = "Credit Payment for the amount of $" + Amounts + " is done by " + UserName + " From " + DeviceType + " Mobile ";
                            // The permit id is sent with a trailing comma, and the note carries
                            // Stripe's receipt URL for the charge.
                            dal.InsertPartyHistory(ParkingInfo.Tables[0].Rows[0]["ParkingPermitId_Pk"].ToString() + ",", "AddToParty", "", charge.ReceiptUrl, message,
                            UserName, "New Record", Convert.ToInt32(CompanyId), "", "");
                            objresult.ResposeCode = respCode;
                            objresult.Description = description;
                        }
                    }
                }
            }
            catch (Stripe.StripeException ex)
            {
                // Errors raised by Stripe are not logged through ExceptionBAL. The caller gets
                // Stripe's own error code and message as the response.
                objresult.ResposeCode = ex.StripeError.Code;
                objresult.Description = ex.Message.ToString();
            }

            catch (Exception ex)
            {
                ExceptionBAL.Exception(ex, Method, ClassName);
                Errormsg = Helper.ErrorXml(ex.Message, ClassName);
                objresult.ResposeCode = "101";
                // For other failures the raw exception message is returned as the description
                // alongside "101".
                objresult.Description = ex.Message;
            }
            return objresult;
        }

        /// <summary>
        /// Update Parking Payment Status
        /// </summary>
        /// <param name="paymentOption"></param>
        /// <param name="uniqueCode"></param>
        /// <param name="companyId"></param>
        /// <param name="AccountNumber"></param>
        /// <param name="type"></param>
        /// <param name="UserName"></param>
        /// <param name="key"></param>
        /// <returns>Payment Status Result</returns>
        public PaymentStatusResult UpdateParkingPaymentStatus(string paymentOption, string uniqueCode, string companyId, string AccountNumber, string type, string UserName, string key)
        {

            string Method = System.Reflection.MethodBase.GetCurrentMethod().Name.Trim();
            string ClassName = this.ToString();
            string Errormsg = this.ToString();
            string userName = this.ToString();
            string FilterName = string.Empty;
            DataSet dsCards = new DataSet();
            int count = 0;
            PaymentStatus status = new PaymentStatus();
            PaymentStatusResult objresult = new PaymentStatusResult();

            try
            {
                // This records a payment made without a card charge. The permit is found by its
                // barcode, and its current status is written back unchanged together with the
                // payment option.
                var ParkingInfo = dal.GetParkingPemritByBarcode(uniqueCode, companyId, key);
                var DfltParkingStatus = ParkingInfo.Tables[0].Rows[0]["Status"].ToString();
                dsCards = dal.UpdateParkingPaymentStatus(paymentOption, uniqueCode, DfltParkingStatus, "", companyId, UserName, key);
                var respCode = dsCards.Tables["Table"].Rows[count]["respcode"].ToString();
                var description = dsCards.Tables["Table"].Rows[count]["description"].ToString();
                // The same code-to-label mapping is used as in the card path, and AccountNumber is
                // stored where the card path stores the last four digits.
                var PmtType = paymentOption == "56" ? "Credit" : paymentOption == "55" ? "Account" : paymentOption == "57" ? "Cash" : "Collect@Pickup";
                var ds2 = dal.InsertPaymentTransactionHistory(0, UserName, "P", PmtType, Convert.ToInt32(companyId), AccountNumber, "0",
                Convert.ToDecimal(ParkingInfo.Tables[0].Rows[0]["Charged"].ToString()), Convert.ToInt32(paymentOption), 0.0m, Convert.ToDecimal(ParkingInfo.Tables[0].Rows[0]["taxAmount"].ToString()),
                 Convert.ToDecimal(ParkingInfo.Tables[0].Rows[0]["ServiceTaxAmount"].ToString()), 0, Convert.ToDecimal(ParkingInfo.Tables[0].Rows[0]["passengercost"].ToString()),
                  Convert.ToDecimal("0.00"), Convert.ToInt32(ParkingInfo.Tables[0].Rows[0]["ParkingPermitId_Pk"].ToString()));

                // The total shown in the message is Charge + taxAmount + ServiceTaxAmount +
                // passengercost. For example, 20 + 1.60 + 0.50 + 3 gives 25.10. Note that this
                // reads the "Charge" column, while the history row above reads "Charged".
                decimal Amounts = Convert.ToDecimal(ParkingInfo.Tables[0].Rows[0]["Charge"].ToString()) + Convert.ToDecimal(ParkingInfo.Tables[0].Rows[0]["taxAmount"].ToString())
                            + Convert.ToDecimal(ParkingInfo.Tables[0].Rows[0]["ServiceTaxAmount"].ToString()) + Convert.ToDecimal(ParkingInfo.Tables[0].Rows[0]["passengercost"].ToString());

                // The type parameter is used only as the device label in this history message.
                var message = PmtType + " Payment for the amount of $" + Amounts.ToString("0.00") + " is done by " + UserName + " From " + type + " Mobile ";
                dal.InsertPartyHistory(ParkingInfo.Tables[0].Rows[0]["ParkingPermitId_Pk"].ToString() + ",", "AddToParty", "", "", message,
                UserName, "New Record", Convert.ToInt32(companyId), "", "");
                objresult.ResposeCode = respCode;
                objresult.Description = description;
            }

            catch (Exception ex)
            {
                // This catch only logs and sets no response code, even if the status update above
                // has already been written.
                ExceptionBAL.Exception(ex, Method, ClassName);
                Errormsg = Helper.ErrorXml(ex.Message, ClassName);
            }
            return objresult;
        }
    }
}
