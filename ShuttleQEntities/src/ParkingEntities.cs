/*
 * Holds the data contracts of the parking feature. ParkingEntity is the full permit record,
 * ParkBulkUpdate and ParkingDelete carry batch edit and cancel requests, and each Result type
 * pairs a ResposeCode and Description with its payload. ParkingEntityResult and
 * ParkingLocationResult nest a package object that holds a list plus a PartyAllcounts string, and
 * callers read data.ParkingType in both. Many ParkingEntity members use EmitDefaultValue = false,
 * so an unset member is left out of the output instead of being written as null or zero.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ShuttleQEntities
{
    /// <summary>
    /// Pairs a time with a record count, both as strings, so any number formatting is left to
    /// whatever code fills them.
    /// </summary>
    [DataContract]
    public class ResCountsTime
    {
        [DataMember]
        public string Time { get; set; }
        [DataMember]
        public string RecordCount { get; set; }
    }
    /// <summary>
    /// A single parking permit as sent and returned. Dates, ids such as PaymentOptionId and
    /// CommonId, and Counts are strings, while money values are nullable double or decimal.
    /// </summary>
    [DataContract]
    public class ParkingEntity
    {
        /// <summary>
        /// A non-nullable int with EmitDefaultValue = false. An id of 0, as on a permit not yet
        /// saved, is omitted from the output, and a reader that gets no value leaves it at 0.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int ParkingPermitId { get; set; }
        [DataMember]
        public string FolioNo { get; set; }
        [DataMember]
        public string FromDate { get; set; }
        [DataMember]        
        public string ToDate { get; set; }
        [DataMember]
        public string Make { get; set; }
        [DataMember]
        public string Model { get; set; }
        [DataMember]
        public string Color { get; set; }
        /// <summary>
        /// Without EmitDefaultValue = false, a null Charged is still written out as an explicit
        /// null, unlike the nullable decimals further down.
        /// </summary>
        [DataMember]
        public double? Charged { get; set; }
        [DataMember]
        public string ParkingSpaceNo { get; set; }
        [DataMember]
        public string Notes { get; set; }
        /// <summary>
        /// Nullable with EmitDefaultValue = false, so null is omitted but 0 is written, because the
        /// default of int? is null. For example, Status = 0 still appears in the output.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? Status { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string CreatedBy { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string CreatedDate { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string ModifiedBy { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string ModifiedDate { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string FirstName { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string PartyName { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string LastName { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Email { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Phone { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Barcode { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? CompanyId { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string InternalNotes { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? ParkingTypeId { get; set; }
        /// <summary>
        /// These three members keep the default setting and are always written, as null when unset.
        /// </summary>
        [DataMember]
        public string PaymentOption { get; set; }
        [DataMember]
        public string PaymentOptionId { get; set; }
        [DataMember]
        public string TagNumber { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? Size { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? adultCount { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? childCount { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? luggageCount { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string keyTagNumber { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? TransportTypeId { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? ParkingLocationId { get; set; }
        /// <summary>
        /// For bool? only null is omitted, and an explicit false is written.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool? IsVechileDetails { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal? taxAmount { get; set; }
        [DataMember(EmitDefaultValue =false)]
        public string AccountRefNumber { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal? ServiceTaxAmount { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? discounttype { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal? discountamount { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal? luggagecost { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal? passengercost { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal? parkingcost { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string CommonId { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string DailCode { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal? TotalCharge { get; set; }
        [DataMember]
        public string  ParkingTypeName { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal? Cost { get; set; }
        /// <summary>
        /// Always written, so an unset cost type shows as 0 rather than being absent.
        /// </summary>
        [DataMember]
        public int CostTypeId { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string CostTypeName { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string TotalDays { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string LocationName { get; set; }
        /// <summary>
        /// TDays and THours are plain ints with EmitDefaultValue = false, so a value of 0 is
        /// dropped from the output. For example, 0 days and 5 hours serializes only THours.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int TDays { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int THours { get; set; }
        /// <summary>
        /// A plain bool that is always emitted, false included.
        /// </summary>
        [DataMember]
        public bool Checkscan { get; set; }
        [DataMember]
        public string Activity { get; set; }
        [DataMember]
        public string couponCode { get; set; }
        /// <summary>
        /// Nullable but without EmitDefaultValue = false, so a missing coupon amount is written as
        /// null rather than omitted.
        /// </summary>
        [DataMember]
        public decimal? couponAmount { get; set; }
        [DataMember]
        public string Counts { get; set; }





    }
    /// <summary>
    /// Reply wrapper whose data member holds the package of parking types together with the
    /// PartyAllcounts string.
    /// </summary>
    [DataContract]
    public class ParkingEntityResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public ParkingPackageEntity data { get; set; }
    }
    [DataContract]
    public class ParkingPackageEntity
    {
        [DataMember]
        public List<ParkingType> ParkingType { get; set; }
        [DataMember]
        public string PartyAllcounts { get; set; }
    }
    //Parking Location
    [DataContract]
    public class ParkingLocationEntity
    {
        /// <summary>
        /// The list is named ParkingType here too, so location replies and package replies expose
        /// their lists under the same key even though the element types differ.
        /// </summary>
        [DataMember]
        public List<parkingLocation> ParkingType { get; set; }
        [DataMember]
        public string PartyAllcounts { get; set; }
    }
    [DataContract]
    public class ParkingLocationResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public ParkingLocationEntity data { get; set; }
    }
    /// <summary>
    /// Batch edit request. ParkingIds names the permits, and each value member pairs with a chk
    /// flag, such as chkFromDate with FromDate.
    /// </summary>
    [DataContract]
    public class ParkBulkUpdate {
        [DataMember]
        public int CompanyId { get; set; }
        [DataMember]
        public string ParkingIds { get; set; }
        [DataMember]
        public int  ParkingTypeId { get; set; }
        [DataMember]
        public int ParkingLocId { get; set; }
        [DataMember]
        public string FromDate { get; set; }
        [DataMember]
        public string ToDate { get; set; }
        [DataMember]
        public string Keytag { get; set; }
        [DataMember]
        public string ParkingSpace { get; set; }
        [DataMember]
        public string ConfirmationNo { get; set; }
        [DataMember]
        public string InternalNotes { get; set; }
        [DataMember]
        public string ExternalNotes { get; set; }
        [DataMember]
        public string CarMake { get; set; }
        [DataMember]
        public string CarModel { get; set; }
        [DataMember]
        public string CarColor { get; set; }
        [DataMember]
        public string CarTagNumber { get; set; }
        [DataMember]
        public string ModifiedBy { get; set; }
        [DataMember]
        public string CompanyKey { get; set; }
        /// <summary>
        /// All chk flags are plain bools, so a flag the client leaves out deserializes as false.
        /// </summary>
        [DataMember]
        public bool chkParkingType { get; set; }
        [DataMember]
        public bool chkParkingLoc { get; set; }
        [DataMember]
        public bool chkFromDate { get; set; }
        [DataMember]
        public bool chkToDate { get; set; }
        [DataMember]
        public bool chkKeytag { get; set; }
        [DataMember]
        public bool chkParkingSpace { get; set; }
        [DataMember]
        public bool chkConfirmationNo { get; set; }
        [DataMember]
        public bool chkIntNotes { get; set; }
        [DataMember]
        public bool chkExtNotes { get; set; }
        [DataMember]
        public bool chkVehicle { get; set; }
    }
    [DataContract]
    public class ParkingBulkUpdateResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }

    }
    /// <summary>
    /// Cancel or delete request. Besides the ids and Status, it carries the money breakdown
    /// (discount, charge, tax, service fee, passenger cost, gratuity and final total) and refund
    /// details, with every amount a non-nullable decimal.
    /// </summary>
    [DataContract]
    public class ParkingDelete
    {
        [DataMember]
        public string ParkingIds { get; set; }
        [DataMember]
        public int CompanyId { get; set; }
        [DataMember]
        public int Status { get; set; }
        /// <summary>
        /// Non-nullable decimal, so an amount the client leaves out arrives as 0, and a missing
        /// discount can't be told apart from a zero one.
        /// </summary>
        [DataMember]
        public decimal DiscountAmount { get; set; }
        [DataMember]
        public decimal ParkingCharge { get; set; }
        [DataMember]
        public decimal Tax { get; set; }
        [DataMember]
        public decimal Servicefee { get; set; }
        [DataMember]
        public decimal PassengerCost { get; set; }
        [DataMember]
        public decimal AdditionalGratuiaty { get; set; }
        [DataMember]
        public string paymentOption { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public string phone { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public string RefundId { get; set; }
        [DataMember]
        public string AccountRefNumber { get; set; }
        [DataMember]
        public decimal FinalTotCost { get; set; }
        [DataMember]
        public string UserName { get; set; }
        [DataMember]
        public string CommandType { get; set; }
        [DataMember]
        public string CompanyKey { get; set; }
    }
    [DataContract]
    public class ParkingDeleteResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
    }
    [DataContract]
    public class ParkingRequest
    {
        /// <summary>
        /// ParkingId has no [DataMember] while the type is a [DataContract], so only PhoneNumber is
        /// serialized, and ParkingId is neither written nor read.
        /// </summary>
        public int ParkingId { get; set; }
        [DataMember]
        public string PhoneNumber { get; set; }
    }
    /// <summary>
    /// ParkingFilterResult and ParkingFilterData lack [DataContract], so they follow the
    /// serializer's rules for plain types rather than the opt-in member rules of the contract
    /// classes above.
    /// </summary>
    public class ParkingFilterResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public List<ParkingFilterData> FilterData { get; set; }
        

    }
    /// <summary>
    /// One named filter for a user in a company, with three boolean flags: Active, Cancel and
    /// Willcall.
    /// </summary>
    public class ParkingFilterData
    {
        [DataMember]
        public int CompanyId { get; set; }
        [DataMember]
        public int UserId { get; set; }
        [DataMember]
        public string FilterName { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public bool Active { get; set; }
        [DataMember]
        public bool Cancel { get; set; }
        [DataMember]
        public bool Willcall { get; set; }

    }
}
