/*
 * Exposes the party, assignment, payment, filter and parking operations of IAllAssignments by
 * forwarding each call to one GetAllAssignmentsBal instance and returning its result. Each method
 * passes its arguments on in the order it received them. None of them parses, checks or converts
 * anything, so ids, dates, coordinates and flags reach that instance exactly as the caller sent
 * them. The only state the methods share is that instance. No method depends on another having
 * been called first. Two members are implemented explicitly through the interface, and the rest
 * are public.
 */
using ShuttleQDAL;
using ShuttleQEntities;
using System;
using System.Collections.Generic;

namespace DalsaNo.Services.AllAssignments
{
    public class AllAssignments:IAllAssignments
    {
        AllParities data = new AllParities();
        /// <summary>
        /// Created once per AllAssignments object and shared by every method below, so any state it
        /// holds lasts as long as that object does.
        /// </summary>
        GetAllAssignmentsBal bal = new GetAllAssignmentsBal();

        /// <summary>
        /// Implemented explicitly because C# does not allow a member with the same name as its
        /// enclosing class. It has no access modifier and can be reached only through an
        /// IAllAssignments reference, never through an AllAssignments variable.
        /// </summary>
        PartiesResult IAllAssignments.AllAssignments(int id,string UserId,string DeviceType,string setting,string Key)
        {
            return bal.GetAllAssignments(id,UserId,DeviceType,setting,Key);

        }
        /// <summary>
        /// Also explicit, so it too is reachable only through the interface. Unlike the method
        /// above it takes no setting argument and returns AllAssignmentsResult rather than
        /// PartiesResult.
        /// </summary>
        AllAssignmentsResult IAllAssignments.AllAssignmentsByTime(int id, string UserId, string DeviceType, string Key)
        {
            return bal.GetAllAssignmentsByTime(id, UserId, DeviceType, Key);

        }

        /// <summary>
        /// Forwards to PartyInfoByCode with company and code still as strings. Its
        /// PartiesCodeResult is the same type UpdateParty returns.
        /// </summary>
        public PartiesCodeResult GetPartyInfoByCode(string CompanyId,string Code,string DeviceType,string Key)
        {
            
            return bal.PartyInfoByCode(CompanyId,Code,DeviceType,Key);
        }

        /// <summary>
        /// Forwards to GetPartiesCountResult; nothing is counted in this class.
        /// </summary>
        public PartiesCountResult GetPartiesCount(string CompanyId,string UserId,string DeviceType,string Key)
        {

            return bal.GetPartiesCountResult(CompanyId, UserId, DeviceType, Key);
        }

        /// <summary>
        /// The BarCode object is forwarded as given, together with driver id and coordinates as
        /// strings. Coordinates are never parsed in this class, so malformed values pass through
        /// untouched.
        /// </summary>
        public PartiesCodeResult UpdateParty(BarCode data, string CompanyId,string DeviceType,string Key,string driverID,string Longitude, string Latitude)
        {
            return bal.UpdateParty(data, CompanyId, DeviceType, Key, driverID,Longitude, Latitude);
        }


        /// <summary>
        /// Returns the same PaymentStatusResult type as UpdateParkingPaymentStatus at the end of
        /// the class. That method takes the same seven arguments, with a type value in the
        /// DeviceType position.
        /// </summary>
        public PaymentStatusResult UpdatePartyPaymentStatus(string paymentOption, string uniqueCode, string companyId, string AccountNumber, string DeviceType, string UserName, string Key)
        {
            return bal.UpdatePartyPaymentStatus(paymentOption, uniqueCode, companyId, AccountNumber, DeviceType, UserName, Key);
        }
        /// <summary>
        /// The party list is forwarded as one reference, with no copy or filter here, so an empty
        /// or null list goes through unchanged. ChangePending returns this same PartyStatusResult
        /// type.
        /// </summary>
        public PartyStatusResult UpdatePartyStatus(List<Parties> Item, string DeviceType, string Key, string CompanyId, string DriverId, string Type, string Longitude, string Latitude, string ModifiedBy, string Status,string DeviceToken)
        {
            return bal.UpdatePartyStatus(Item, DeviceType, Key, CompanyId, DriverId, Type, Longitude, Latitude, ModifiedBy, Status, DeviceToken);
        }

        /// <summary>
        /// IsText and IsEmail are strings, not booleans, and are handed over without conversion.
        /// SendParkngMessage in the parking section returns the same PartymessageResult type.
        /// </summary>
        public PartymessageResult SendMessage(List<Parties> Item, string Message, string CompanyId, string DeviceType, string Key, string TypeofMessage,string TypeId,string UserName,string CustomMessageType,string IsText,string IsEmail)
        {
            return bal.SendMessage(Item, Message, CompanyId, DeviceType, Key, TypeofMessage, TypeId,UserName,CustomMessageType,IsText,IsEmail);
        }

        /// <summary>
        /// Forwards to AssignDriverToParty. NotifyDriver is a real Boolean, unlike the string flags
        /// of SendMessage.
        /// </summary>
        public AssignDriverResult AssignDriver(List<Parties> Item, string DriverId,string DeviceTocken,Boolean NotifyDriver,string CompanyId, string DeviceType, string Key, string UserName)
        {
            return bal.AssignDriverToParty(Item, DriverId, DeviceTocken, NotifyDriver, CompanyId, DeviceType, Key, UserName);
        }

        /// <summary>
        /// Cancel and UndoPickup take the same five arguments: party list, company, device type,
        /// key and user name, with no driver or coordinates.
        /// </summary>
        public PartyCancelResult PartyCancel(List<Parties> Item, string CompanyId, string DeviceType, string Key, string UserName)
        {
            return bal.PartyCancel(Item, CompanyId, DeviceType, Key, UserName);
        }

        /// <summary>
        /// Forwards to PartyUndopickup. The PartyUndoPickupResult type is shared with
        /// UndoInTransit.
        /// </summary>
        public PartyUndoPickupResult UndoPickup(List<Parties> Item,string CompanyId, string DeviceType, string Key, string UserName)
        {
            return bal.PartyUndopickup(Item, CompanyId, DeviceType, Key, UserName);
        }

        /// <summary>
        /// ChangeAssignedDriver and KeepAssignedDriver take identical parameters and both return
        /// ChangeDriverResult. Only the business-layer method they reach differs, so a caller must
        /// pick the right operation by name.
        /// </summary>
        public ChangeDriverResult ChangeAssignedDriver(List<Parties> Item, string CompanyId, string DeviceType, string Key, string UserName, string DriverId, string DeviceTocken, string Type,string Longitude,string Latitude)
        {
            return bal.ChangeAssignedDriver(Item, CompanyId, DeviceType, Key, UserName,DriverId,DeviceTocken,Type,Longitude,Latitude);
        }

        /// <summary>
        /// Returns PartiesResult. GetAllPickupsByTimeOne takes the same five arguments, with its
        /// second one named DriverId, and returns PartiesResults instead.
        /// </summary>
        public PartiesResult GetAllPickups(string CompanyId, string UserId, string DeviceType, string setting, String Key)
        {
            return bal.GetAllPickups(CompanyId, UserId, DeviceType,setting,Key);
        }

        /// <summary>
        /// Here the second argument is a driver id rather than the user id taken by GetAllPickups.
        /// GetMyPickUps below has the same signature.
        /// </summary>
        public PartiesResult GetMyDropOffs(string CompanyId, string DriverId, string DeviceType, string setting, string Key)
        {
            return bal.GetMyDropOffs(CompanyId,DriverId,DeviceType,setting,Key);
        }

        public ChangeDriverResult KeepAssignedDriver(List<Parties> Item, string CompanyId, string DeviceType, string Key, string UserName, string DriverId, string DeviceTocken, string Type, string Longitude, string Latitude)
        {
            return bal.KeepAssignedDriver(Item, CompanyId, DeviceType, Key, UserName, DriverId, DeviceTocken, Type, Longitude, Latitude);
        }

        

        /// <summary>
        /// Forwards to PendingToActiveParties. Wait is a string passed through untouched.
        /// </summary>
        public PendingToActiveResult PendingToActive(List<Parties> Item, string CompanyId, string DriverId, string Wait, string UserName, string Type, string DeviceType, string Key)
        {
            return bal.PendingToActiveParties(Item, CompanyId, DriverId, Wait, UserName, Type, DeviceType, Key);
        }
        /// <summary>
        /// Forwards to ChangeGmapParties, with the device token placed after the key as in
        /// UndoInTransit and ChangePending.
        /// </summary>
        public GmapResult ChangeGmap(List<Parties> Item, string CompanyId, string DriverId, string UserName, string Longitude, string Latitude, string DeviceType, string Key, string DeviceToken)
        {
            return bal.ChangeGmapParties(Item, CompanyId, DriverId, UserName, Longitude, Latitude, DeviceType, Key, DeviceToken);
        }

        public PartiesResult GetMyPickUps(string CompanyId, string DriverId, string DeviceType, string setting, string Key)
        {
            return bal.GetMyPickUps(CompanyId, DriverId, DeviceType, setting, Key);
        }

        /// <summary>
        /// Returns OtherDriverListResult, a different type from the ChangeDriverResult returned by
        /// the two other-driver methods that follow.
        /// </summary>
        public OtherDriverListResult ChangeOtherDriverStatus(List<Parties> Item, string DeviceType, string CompanyId, string DriverId, string Drivername, string Type, string Longitude, string Latitude, string ModifiedBy, string Status, string Key)
        {
            return bal.ChangeOtherDriverStatus(Item,DeviceType,CompanyId,DriverId,Drivername,Type,Longitude,Latitude,ModifiedBy,Status,Key);
        }

        /// <summary>
        /// ChangeOtherAssignedDriver and KeepOtherAssignedDriver share one signature. They take a
        /// driver name in place of the device token and coordinates used by ChangeAssignedDriver.
        /// </summary>
        public ChangeDriverResult ChangeOtherAssignedDriver(List<Parties> Item, string CompanyId, string DeviceType, string Key, string UserName, string DriverId, string Drivername, string Type)
        {
            return bal.ChangeOtherAssignedDriver(Item, CompanyId, DeviceType, Key, UserName, DriverId, Drivername, Type);
        }

        public ChangeDriverResult KeepOtherAssignedDriver(List<Parties> Item, string CompanyId, string DeviceType, string Key, string UserName, string DriverId, string Drivername, string Type)
        {
            return bal.KeepOtherAssignedDriver(Item, CompanyId, DeviceType, Key,UserName,DriverId,Drivername,Type);
        }

        /// <summary>
        /// Returns PartytoInTransitResult and carries a device token. The two driver variants below
        /// return ChangeDriverResult and take no token.
        /// </summary>
        public PartytoInTransitResult ChangePartytoInTransit(List<Parties> Item, string DeviceType, string Key, string CompanyId, string DriverId, string Longitude, string Latitude, string ModifiedBy, string Status,string DeviceToken)
        {
            return bal.ChangePartytoInTransit(Item, DeviceType, Key, CompanyId, DriverId, Longitude, Latitude, ModifiedBy, Status, DeviceToken);
        }

        /// <summary>
        /// ChangeDrivertoInTransit and KeepDrivertoInTransit share this signature and differ only
        /// in the business-layer method they reach.
        /// </summary>
        public ChangeDriverResult ChangeDrivertoInTransit(List<Parties> Item, string DeviceType, string Key, string CompanyId, string DriverId, string Longitude, string Latitude, string ModifiedBy, string Status)
        {
            return bal.ChangeDrivertoInTransit(Item, DeviceType, Key, CompanyId, DriverId, Longitude, Latitude, ModifiedBy, Status);
        }

        public ChangeDriverResult KeepDrivertoInTransit(List<Parties> Item, string DeviceType, string Key, string CompanyId, string DriverId, string Longitude, string Latitude, string ModifiedBy, string Status)
        {
            return bal.KeepDrivertoInTransit(Item, DeviceType, Key, CompanyId, DriverId, Longitude, Latitude, ModifiedBy, Status);
        }

        public PartyUndoPickupResult UndoInTransit(List<Parties> Item, string CompanyId, string DriverId, string UserName, string Longitude, string Latitude, string DeviceType,string Key,string DeviceToken)
        {
            return bal.UndoInTransit(Item, CompanyId, DriverId, UserName, Longitude, Latitude, DeviceType, Key,DeviceToken);
        }
        /// <summary>
        /// Date and Type are strings forwarded without parsing, so this class imposes no date
        /// format and no set of type values.
        /// </summary>
        public PartiesResult AllAssignmentsByDate(string CompanyId, string UserId, string Date, string Type, string DeviceType,string Key)
        {
            return bal.AllAssignmentsByDate(CompanyId,UserId,Date,Type,DeviceType,Key);
        }

        /// <summary>
        /// Forwards eleven arguments in order. AllAssignmentsBetweenDateByTime takes the same list
        /// but returns PartyResult. AllAssignmentsBetweenDateByTimeOne drops FilterType and returns
        /// PartiesResults.
        /// </summary>
        public PartiesResult AllAssignmentsBetweenDate(string FromDate, string ToDate, string FilterType, string FromId, string ToId, string CompanyId, string UserId, string Type, string DeviceType, string filterQry, string Key)
        {
            return bal.AllAssignmentsBetweenDate(FromDate, ToDate, FilterType, FromId, ToId, CompanyId, UserId, Type, DeviceType, filterQry, Key);
        }
      
        public PartyResult AllAssignmentsBetweenDateByTime(string FromDate, string ToDate, string FilterType, string FromId, string ToId, string CompanyId, string UserId, string Type, string DeviceType, string filterQry, string Key)
        {
            return bal.AllAssignmentsBetweenDateByTime(FromDate, ToDate, FilterType, FromId, ToId, CompanyId, UserId, Type, DeviceType, filterQry, Key);

        }
        public PartyHistoryResult PartyHistory(string CompanyId,string PartyId,string Message,string UserName,string DeviceType,string Key)
        {
            return bal.PartyHistory(CompanyId, PartyId,Message,UserName,DeviceType, Key);
        }
        
        /// <summary>
        /// The first argument is an int here and in the other completed, cancelled, will-call and
        /// pickup-range lookups, while most other calls pass CompanyId as a string. Callers must
        /// convert accordingly.
        /// </summary>
        public PartiesResult MyCompletedParties(int id,string UserId,string Date,string DeviceType,string setting,string Key)
        {
            return bal.MyCompletedParties(id,UserId,Date,DeviceType,setting,Key);
        }

        /// <summary>
        /// The range variant replaces the single Date with FromDate and ToDate strings. Nothing
        /// here checks that FromDate comes before ToDate.
        /// </summary>
        public PartiesResult MyCompletedPartiesBetweenDates(int id, string UserId, string FromDate, string ToDate, string DeviceType, string setting, string Key)
        {
            return bal.MyCompletedPartiesBetweenDates(id, UserId, FromDate, ToDate, DeviceType, setting, Key);
        }

        public PartiesResult MyCancelledPartiesBetweenDates(int id, string UserId, string FromDate, string ToDate, string DeviceType, string setting, string Key)
        {
            return bal.MyCancelledPartiesBetweenDates(id, UserId, FromDate, ToDate, DeviceType, setting, Key);
        }


        /// <summary>
        /// Forwards to GetAllWillCalls.
        /// </summary>
        public PartiesResult GetAllWillCallParties(int id, string UserId, string DeviceType, string setting, string Key)
        {
            return bal.GetAllWillCalls(id, UserId, DeviceType, setting, Key);
        }

        public PartiesResult GetAllPickUpsBetweenDates(int id, string UserId, string FromDate, string ToDate, string DeviceType, string setting, string Key)
        {
            return bal.GetAllPickUpsBetweenDates(id, UserId, FromDate, ToDate, DeviceType, setting, Key);
        }


        /// <summary>
        /// UndoDroppedOff and UndoCancelled share this ten-argument signature, each with its own
        /// result type.
        /// </summary>
        public UndoDroppedOffResult UndoDroppedOff(List<Parties> Item, string DeviceType, string Key, string CompanyId, string DriverId, string Type, string Longitude, string Latitude, string ModifiedBy, string Status)
        {
            return bal.UndoDroppedOff(Item, DeviceType, Key, CompanyId, DriverId, Type, Longitude, Latitude, ModifiedBy, Status);
        }

        /// <summary>
        /// Forwards to MyCancelledParties, the single-date counterpart of
        /// MyCancelledPartiesBetweenDates.
        /// </summary>
        public PartiesResult CancelledParties(int id, string UserId, string Date, string DeviceType, string setting, string Key)
        {
            return bal.MyCancelledParties(id, UserId, Date, DeviceType, setting, Key);
        }

        public UndoCancelledResult UndoCancelled(List<Parties> Item, string DeviceType, string Key, string CompanyId, string DriverId, string Type, string Longitude, string Latitude, string ModifiedBy, string Status)
        {
            return bal.UndoCancelled(Item, DeviceType, Key, CompanyId, DriverId, Type, Longitude, Latitude, ModifiedBy, Status);
        }
        /// <summary>
        /// Takes no setting argument, like AllAssignmentsByTime and unlike the setting-based list
        /// calls.
        /// </summary>
        public DashboardResult AllAssignmentsDashboard(int id, string UserId, string DeviceType, string Key)
        {
            return bal.AllAssignmentsDashboard(id, UserId, DeviceType, Key);
        }

        /// <summary>
        /// CompanyId and PartyId are ints here, unlike the string ids of most party calls. The
        /// phone number and message text pass on without any check in this class.
        /// </summary>
        public MessageConverationResult PartyMsgConvergation(int CompanyId,int PartyId,string PartyPhoneNumber,string MessageText,string UserName,string DeviceType,string Key)
        {
            return bal.PartyMsgConvergation(CompanyId, PartyId,PartyPhoneNumber,MessageText,UserName,DeviceType, Key);
        }
        public ReservationResult ReservationList(int id, string FromDate, string ToDate, string DeviceType, string Key)
        {
            return bal.ReservationList(id,FromDate, ToDate, DeviceType, Key);
        }

        public FromToLactionResult GetFromToLocations(int CompanyId,string DeviceType,string Key)
        {
            return bal.GetFromToLocations(CompanyId, DeviceType, Key);
        }
        /// <summary>
        /// Takes only the company id and key, with no device type.
        /// </summary>
        public PaymentResult GetPayments(int CompanyId, string Key)
        {
            return bal.GetPayments(CompanyId, Key);
        }

        public PartyStatusResult ChangePending(List<Parties> Item, string CompanyId, string DriverId, string UserName, string Longitude, string Latitude, string DeviceType, string Key,string DeviceToken)
        {
            return bal.ChangePending(Item, CompanyId, DriverId, UserName, Longitude, Latitude, DeviceType, Key,DeviceToken);
        }

        /// <summary>
        /// Shares the BarCode input with UpdateParty but returns ParkingInfoResult and takes no
        /// coordinates.
        /// </summary>
        public ParkingInfoResult GetParkingInfoByBarcode(BarCode data, string CompanyId, string DeviceType, string Key,string driverID)
        {
            return bal.GetParkingInfoByBarcode(data, CompanyId, DeviceType, Key,driverID);
        }

        /// <summary>
        /// The Stripe payment details object is forwarded as given. ParkingCreditCardPayment takes
        /// the identical argument list.
        /// </summary>
        public CreditCardPaymentResult CreditCardPayment(string PaymentOption, StripePaymentDetails StripePayodj, string UniqueCode, string CompanyId, string DeviceType, string UserName, string Key)
        {
            return bal.CreditCardPayment(PaymentOption, StripePayodj, UniqueCode, CompanyId, DeviceType, UserName, Key);
        }

        /// <summary>
        /// The insert, update and delete filter calls each take the whole FilterData and a key,
        /// with no device type, and return the plain Result type.
        /// </summary>
        public Result InsertFilterLookUp(FilterData FilterData, string Key)
        {
            return bal.InsertFilterLookUp(FilterData, Key);
        }
        public Result UpdateFilterLookUp(FilterData FilterData, string Key)
        {
            return bal.UpdateFilterLookUp(FilterData, Key);
        }

        public Result DeleteFilterLookUp(FilterData FilterData, string Key)
        {
            return bal.DeleteFilterLookUp(FilterData, Key);
        }

        /// <summary>
        /// The order is CompanyId, Key, UserId, with the key in the middle.
        /// GetParkingFilterLookUpData uses the same order.
        /// </summary>
        public FilterResult GetFilterLookUpData(int CompanyId, string Key, int UserId)
        {
            return bal.GetFilterLookUpData(CompanyId, Key, UserId);
        }

        //Get Date Multiple Statuses
        public PartiesResults AllAssignmentsBetweenDateByTimeOne(string FromDate, string ToDate,  string FromId, string ToId, string CompanyId, string UserId, string Type, string DeviceType, string filterQry, string Key)
        {
            // Returns PartiesResults, the plural type shared by every ByTimeOne method in this
            // group.
            return bal.AllAssignmentsBetweenDateByTimeOne(FromDate, ToDate,  FromId, ToId, CompanyId, UserId, Type, DeviceType, filterQry, Key);

        }
        
        public PartiesResults GetAllAssignmentsByTimeOne(int id, string Userid,string DeviceType,string setting,string Key)
        {
            return bal.GetAllAssignmentsByTimeOne(id, Userid,DeviceType,setting,Key);

        }

        public PartiesResults MyCompletedPartiesByTimeOne(int id, string UserId, string Date, string DeviceType, string setting, string Key)
        {
            return bal.MyCompletedPartiesByTimeOne(id, UserId, Date, DeviceType, setting, Key);
        }

        public PartiesResults MyCancelledPartiesByTimeOne(int id, string UserId, string Date, string DeviceType, string setting, string Key)
        {
            return bal.MyCancelledPartiesByTimeOne(id, UserId, Date, DeviceType, setting, Key);
        }
      
        public PartiesResults GetMyDropOffsByTimeOne(string CompanyId, string DriverId, string DeviceType, string setting, string Key)
        {
            return bal.GetMyDropOffsByTimeOne(CompanyId, DriverId, DeviceType, setting, Key);
        }

       
        public PartiesResults GetMyPickUpsByTimeOne(string CompanyId, string DriverId, string DeviceType, string setting, string Key)
        {
            return bal.GetMyPickUpsByTimeOne(CompanyId, DriverId, DeviceType, setting, Key);
        }

        /// <summary>
        /// The second argument is named DriverId here, although GetAllPickups calls the same
        /// position UserId. It is forwarded positionally either way.
        /// </summary>
        public PartiesResults GetAllPickupsByTimeOne(string CompanyId, string DriverId, string DeviceType, string setting, string Key)
        {
            return bal.GetAllPickupsByTimeOne(CompanyId, DriverId, DeviceType, setting, Key);
        }

        /// <summary>
        /// The whole list of reservation updates goes over in one call, with the device type ahead
        /// of the key.
        /// </summary>
        public ReservationBulkUpdateResult ReservationBulkUpdate(List<ResBulkUpdate> bulkUpdate,string deviceType,string Key)
        {
            return bal.ReservationBulkUpdate(bulkUpdate, deviceType, Key);
        }


        // Notes (internal and external)
        public Notes GetnternalAndExtrenalNotes(int companyId, int status, int noteType, string deviceType, string key)
        {
            // Status and note type are ints forwarded unchanged alongside the company id.
            return bal.GetnternalAndExtrenalNotes(companyId, status, noteType, deviceType, key);
        }

        // Convert Gmap to Pending
        public ChangestatusToGmapResult ConverttoGmapPending(string PartyIds, int status, string ModifiedBy, string commandType, bool notifyGuest, string DeviceType, string Key)
        {
            // Party ids travel as one string rather than a list. notifyGuest is a real bool.
            return bal.ConverttoGmapPending(PartyIds,status,ModifiedBy,commandType,notifyGuest,DeviceType,Key);
        }

        // Active Conversions
        public Convertions ActiveConversions(List<ConvertionInputs> partyInputs, string deviceType, string Key)
        {
            // Takes a list of ConvertionInputs. AllowActiveConversions instead takes ids as one
            // string plus a command type. Both return Convertions.
            return bal.ActiveConversions(partyInputs,deviceType,Key);
        }

        // Allow Active Conversions
        public Convertions AllowActiveConversions(string partyIds, string commandType, string deviceType, string Key)
        {
            return bal.AllowActiveConversions(partyIds,commandType,deviceType,Key);
        }
        #region Parking implementation

        //get parkingpermits between dates
        public ParkingEntityResult GetParkingPermitsBetweenDates(string companyId, string startDate, string endDate, string userId, string commandType, string Key)
        {
            // Dates and company id are strings. The three permit queries keep commandType and Key
            // in the same positions, and the type and location variants add filterQuery last.
            return bal.GetParkingPermitsBetweenDates(companyId, startDate, endDate, userId, commandType, Key);
        }

        //get parkingpermits between dates according to parking type
        public ParkingEntityResult GetParkingPermitsBetweenDatesParkingType(string companyId, string startDate, string endDate, string userId, string commandType, string Key,string filterQuery)
        {
            return bal.GetParkingPermitsBetweenDatesParkingType(companyId, startDate, endDate, userId, commandType, Key, filterQuery);

        }

        //get parkingpermits between dates according to parking location
        public ParkingLocationResult GetParkingPermitsBetweenDatesParkingLocation(string companyId, string startDate, string endDate, string userId, string commandType, string Key, string filterQuery)
        {
            // Returns ParkingLocationResult rather than the ParkingEntityResult of the other two
            // permit queries.
            return bal.GetParkingPermitsBetweenDatesParkingLocation(companyId, startDate, endDate, userId, commandType, Key, filterQuery);
        }


        // parking Bulk Update
        public ParkingBulkUpdateResult ParkingBulkUpdate(ParkBulkUpdate bulkUpdate, string deviceType, string Key)
        {
            // Unlike ReservationBulkUpdate, this takes a single ParkBulkUpdate object, not a list.
            return bal.ParkingBulkUpdate(bulkUpdate, deviceType, Key);
        }


        // parking delete
        public ParkingDeleteResult ParkingDelete(string parkingIds, int companyId, int status, string userName, string commandType, string key)
        {
            // ParkingDelete and ParkingCancel take the same six arguments and both return
            // ParkingDeleteResult. Only the business-layer call differs.
            return bal.ParkingDelete(parkingIds, companyId, status, userName, commandType, key);
        }


        //parking cancel
        public ParkingDeleteResult ParkingCancel(string parkingIds, int companyId, int status, string userName, string commandType, string key)
        {
            return bal.ParkingCancel(parkingIds, companyId, status, userName, commandType, key);
        }


        //parking get packages
        public ParkingPackage GetParkingPackages(int CompanyId, string Key)
        {
            return bal.GetParkingPackages(CompanyId, Key);
        }

        //parking get location
        public ParkingPackageLocation GetParkingLocation(int packageId, string Key)
        {
            // Keyed by an int package id rather than a company id.
            return bal.GetParkingLocation(packageId, Key);
        }


        //parking get vehicle models
        public ParkingModel GetvehicleModels(int makeId,string commandType, string Key)
        {
            // Takes an int make id alongside a command type.
            return bal.GetvehicleModels(makeId,commandType,Key);
        }

        //parking get vehicle makes
        public ParkingMake GetvehicleMakes(string commandType, string Key)
        {
            return bal.GetvehicleMakes(commandType, Key);
        }

        //parking get vehicle Colors
        public ParkingvechileColors GetvehicleColors(string key)
        {
            // Takes only the key, with no company, device type or command type.
            return bal.GetvehicleColors(key);

        }

        //Send parking Message
        public PartymessageResult SendParkngMessage(List<ParkingRequest> parkingRequest, string message, string companyId, string deviceType, string key, string userName)
        {
            
            // Takes ParkingRequest items rather than Parties and has no text or email flags, yet
            // returns the same PartymessageResult as SendMessage.
            return bal.SendParkngMessage( parkingRequest, message, companyId, deviceType, key, userName);

        }

        public ParkingFilterResult GetParkingFilterLookUpData(int CompanyId, string Key, int UserId)
        {
            return bal.GetParkingFilterLookUpData(CompanyId, Key, UserId);
        }

        public Result InsertParkingFilterLookUp(ParkingFilterData FilterData, string Key)
        {
            // The parking filter insert, update and delete calls mirror the party filter calls but
            // take ParkingFilterData.
            return bal.InsertParkingFilterLookUp(FilterData, Key);
        }

        public Result UpdateParkingFilterLookUp(ParkingFilterData FilterData, string Key)
        {
            return bal.UpdateParkingFilterLookUp(FilterData, Key);
        }

        public Result DeleteParkingFilterLookUp(ParkingFilterData FilterData, string Key)
        {
            return bal.DeleteParkingFilterLookUp(FilterData, Key);


        }
        public CreditCardPaymentResult ParkingCreditCardPayment(string PaymentOption, StripePaymentDetails StripePayodj, string UniqueCode, string CompanyId, string DeviceType, string UserName, string Key)
        {
            return bal.ParkingCreditCardPayment(PaymentOption, StripePayodj, UniqueCode, CompanyId, DeviceType, UserName, Key);
        }

        #endregion

        public PaymentStatusResult UpdateParkingPaymentStatus(string paymentOption, string uniqueCode, string companyId, string AccountNumber, string type, string UserName, string key)
        {
            // Sits outside the parking region but forwards to UpdateParkingPaymentStatus. Its
            // parameters line up with UpdatePartyPaymentStatus.
            return bal.UpdateParkingPaymentStatus(paymentOption, uniqueCode, companyId, AccountNumber, type, UserName, key);
        }
    }
}
