/*
 * Defines the data-contract shapes for parties and the nested responses that return them in
 * groups. Parties is the flat record for one booking, with passenger, charge, location, driver,
 * flight and display fields. PartiesResult wraps PartyAddress, whose LocationFrom groups each hold
 * a list of Parties. PartiesResults wraps FinalData, whose LocationsFroms groups add a reserved
 * time and count. PartyResult wraps Data, whose PartyTime entries group LocationsFrom lists by
 * ReservedTime, and the remaining classes carry icons, parking groups, counts, filters and a bare
 * code-and-description Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    /// <summary>
    /// Most value members are nullable, so an unset value serializes as null and stays distinct
    /// from 0 or false; times, dates, coordinates and several flags are held as strings, and
    /// nothing in this class parses or checks them.
    /// </summary>
    [DataContract]
    public class Parties
    {
        /// <summary>
        /// Order = 1 places PartyId after every member that has no explicit Order, because the
        /// data-contract serializer writes unordered members first, alphabetically, and then the
        /// ordered ones, so PartyId comes last in the output.
        /// </summary>
        [DataMember(Order = 1)]
        public int PartyId { get; set; }
        [DataMember]
        public string Counts { get; set; }
        [DataMember]
        public string PartyInfo { get; set; }
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public string CommonId { get; set; }
        [DataMember]
        public string Direction { get; set; }//either inbound or outbound

        [DataMember] public int? TimeWarn { get; set; }
        [DataMember]
        public string PartyType { get; set; }
        [DataMember]
        public string RecordType { get; set; }//either Pickup or Dropoff
        [DataMember]
        public string ReserveTime { get; set; }
        [DataMember]
        public int? Wait { get; set; }
        [DataMember]
        public int? Size { get; set; }//Party size
        [DataMember]
        public bool? NoPhone { get; set; }
        [DataMember]
        public string PhoneNumber { get; set; }
        [DataMember]
        public string AlternatePhone { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string VIP { get; set; }
        [DataMember]
        public string Email { get; set; }
        /// <summary>
        /// Booking_Date, Res_Hours and Res_Minutes keep the date, hours and minutes as three
        /// separate strings; nothing here combines or validates them.
        /// </summary>
        [DataMember]
        public string Booking_Date { get; set; }
        [DataMember]
        public string Res_Hours { get; set; }
        [DataMember]
        public string Res_Minutes { get; set; }
        [DataMember]
        public string QuotedWait { get; set; }
        [DataMember]
        public int? AdultCount { get; set; }//Adult count
        [DataMember]
        public int? ChildCount { get; set; }//Child Count
        /// <summary>
        /// The charge amounts are independent nullable doubles; nothing in this class derives
        /// TotalCharge or TotalChargeWithOutAddlGratuity from TripCharge, Tax, ServiceFee or the
        /// gratuities, so their agreement depends on whoever sets them.
        /// </summary>
        [DataMember]
        public double? TripCharge { get; set; }//TripCharge
        [DataMember]
        public double? Tax { get; set; }//Tax
        [DataMember]
        public double? ServiceFee { get; set; }//Serivce fee
        [DataMember]
        public double? Gratuiaty { get; set; }//Gratuity 
        [DataMember]
        public double? AddlGratuiaty { get; set; }//Additional Gratuity
        [DataMember]
        public double? TotalCharge { get; set; }//Total charge
        [DataMember]
        public double? TotalChargeWithOutAddlGratuity { get; set; }
        [DataMember]
        public string RoomNumber { get; set; }
        [DataMember]
        public int? PartyTypeId { get; set; }//PartyType id
        [DataMember]
        public int? DriverId { get; set; }//Driver id
        [DataMember]
        public string Notes { get; set; }//Notes
        /// <summary>
        /// ReturnDate is a DateTime? while ReturnTime is a separate string, so the return date and
        /// time travel as two members.
        /// </summary>
        [DataMember]
        public DateTime? ReturnDate { get; set; }
        [DataMember]
        public string ReturnTime { get; set; }
        [DataMember]
        public int? Status { get; set; }//Party Status
        [DataMember]
        public string PickedupTime { get; set; }
        [DataMember]
        public string Reserve_day_format { get; set; }
        [DataMember]
        public int? FromId { get; set; }//location from
        /// <summary>
        /// SubLocationId is a plain int, unlike FromId, LocationId and ToId, so it is always
        /// written and reads 0 when never set.
        /// </summary>
        [DataMember]
        public int SubLocationId { get; set; }//sub location from
        [DataMember]
        public int? LocationId { get; set; }//location id
        [DataMember]
        public int? ToId { get; set; }//Location to
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public DateTime? CreatedDate { get; set; }
        [DataMember]
        public string ModifiedBy { get; set; }
        [DataMember]
        public DateTime? ModifiedDate { get; set; }
        [DataMember]
        public string LOC { get; set; }
        [DataMember]
        public string DriverName { get; set; }//Driver name
        [DataMember]
        public string DriverPhone { get; set; }//Driver phone
        [DataMember]
        public int? RoleId { get; set; }
        [DataMember]
        public int? UserId { get; set; }

        [DataMember]
        public string SMSProvider { get; set; }//SMS provider
        [DataMember]
        public string FreeSMSEmail { get; set; }//FreeSMS email

        [DataMember]
        public string LocFrom { get; set; }
        [DataMember]
        public string FromLocationAddress { get; set; }
        [DataMember]
        public string LocTo { get; set; }
        [DataMember]
        public string ToLocationAddress { get; set; }
        [DataMember]
        public string LocFromTo { get; set; }
        [DataMember]
        public int? PaymentOption { get; set; }
        [DataMember]
        public string PaymentName { get; set; }
        [DataMember]
        public string CommandType { get; set; }
        //Flight Number
        [DataMember]
        public string FlightNUmber { get; set; }
        /// <summary>
        /// FlightTime is a TimeSpan?, a duration value with no date part, and serializes as null
        /// when absent.
        /// </summary>
        [DataMember]
        public TimeSpan? FlightTime { get; set; }
        [DataMember]
        public string FlightNumberDeparture { get; set; }
        [DataMember]
        public string navurl { get; set; }

        [DataMember]
        public string navurl2 { get; set; }
        [DataMember]
        public string FolioNo { get; set; }
        [DataMember]
        public int? timeDisappearfromGmap { get; set; }
        [DataMember]
        public string AccountRefNumber { get; set; }
        /// <summary>
        /// Coordinates are strings here, unlike the double Longitude and Latitude on Gps, so
        /// converting between the two is up to the caller; FromLocLat and the other per-location
        /// coordinates below use the same string form.
        /// </summary>
        [DataMember]
        public string Longitude { get; set; }//Location longitude
        [DataMember]
        public string Latitude { get; set; }//Location latitude
        [DataMember]
        public bool? MakeActive { get; set; }
        [DataMember]
        public int? DriverStatus { get; set; }//Driver Status
        [DataMember]
        public string WaitingColor { get; set; }//WaitingColor
        [DataMember]
        public string WheelChair { get; set; }//Wheelchair Status
        [DataMember]
        public string Pet { get; set; }//is pet
        [DataMember]
        public string BabySeat { get; set; }//Child Seat
        [DataMember]
        public string WaitHours { get; set; }
        [DataMember]
        public bool? ParkingType { get; set; }//Parking Type
        [DataMember]
        public bool? PartySMS { get; set; }//sms
        [DataMember]
        public string PartyStatus { get; set; }
        [DataMember]
        public string ParkingTypeName { get; set; }
        [DataMember]
        public string CommonKeyTime { get; set; }
        [DataMember]
        public string CommonKeyDriver { get; set; }
        /// <summary>
        /// Each party can carry its own list of IconList entries, each holding an id, a name and an
        /// Image string.
        /// </summary>
        [DataMember]
        public List<IconList> IconList { get; set; }
        [DataMember]
        public string FromLocName { get; set; }
        [DataMember]
        public string ToLocName { get; set; }
        [DataMember]
        public string FromLocPhone { get; set; }
        [DataMember]
        public string ToLocPhone { get; set; }
        
        [DataMember]
        public string FromLocUrl { get; set; }
        [DataMember]
        public string ToLocUrl { get; set; }
        [DataMember]
        public string FromLocLat { get; set; }
        [DataMember]
        public string FromLocLong { get; set; }

        [DataMember]
        public string ToLocLat { get; set; }
        [DataMember]
        public string ToLocLong { get; set; }

        [DataMember]
        public string FromPickupNote { get; set; }
        [DataMember]
        public string FromDropOffNote { get; set; }
        [DataMember]
        public string ToPickupNote { get; set; }
        [DataMember]
        public string ToDropOffNote { get; set; }

        [DataMember]
        public string PickupAirlineUrl { get; set; }
        [DataMember]
        public string DropoffAirlineUrl { get; set; }
        [DataMember]
        public string ExternalNotes { get; set; }
    }

    [DataContract]
    public class IconList
    {
        [DataMember]
        public int IconList_PK { get; set; }
        [DataMember]
        public string IconName { get; set; }
        [DataMember]
        public string Image { get; set; }
    }

    /// <summary>
    /// LocFromTo is dropped from the output when null because of EmitDefaultValue = false, whereas
    /// the message list, the count list and PartyAllcounts are written even when null.
    /// </summary>
    [DataContract]
    public class PartyAddress
    {

        [DataMember(EmitDefaultValue = false)]
        public List<LocationFrom> LocFromTo { get; set; }
        [DataMember]
        public List<PartyMessages> PartyMessageslist { get; set; }
        [DataMember]
        public List<PartysCounts> PickupAndDropoffCounts { get; set; }
        [DataMember]
        public string PartyAllcounts { get; set; }
    }
    /// <summary>
    /// One group of parties: LocFromTo is the group label, LocFromToheader is omitted when null,
    /// and PartiesList holds the parties in that group.
    /// </summary>
    [DataContract]
    public class LocationFrom
    {
        [DataMember]
        public string LocFromTo { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string LocFromToheader { get; set; }
        [DataMember]
        public List<Parties> PartiesList { get; set; }
    }

    /// <summary>
    /// ParkingType and parkingLocation below have identical members; each groups ParkingEntity
    /// items under a Parkings label, with ParkingHeader omitted when null, and the attribute before
    /// ParkingHeader still applies across the blank line.
    /// </summary>
    [DataContract]
    public class ParkingType
    {
        [DataMember]
        public string Parkings { get; set; }
        [DataMember(EmitDefaultValue = false)]

        public string ParkingHeader { get; set; }
        [DataMember]
        public List<ParkingEntity> ParkingList { get; set; }
    }

    [DataContract]
    public class parkingLocation
    {
        [DataMember]
        public string Parkings { get; set; }
        [DataMember(EmitDefaultValue = false)]

        public string ParkingHeader { get; set; }
        [DataMember]
        public List<ParkingEntity> ParkingList { get; set; }
    }

    /// <summary>
    /// Grouping used inside PartyTime: a LocationFromTo label with its Parties; unlike LocationFrom
    /// it has no header member and no DataContract attribute on the class.
    /// </summary>
    public class LocationsFrom
    {

        [DataMember]
        public string LocationFromTo { get; set; }
        [DataMember]
        public List<Parties> PartiesList { get; set; }
    }


    /// <summary>
    /// The counts are held as strings rather than numbers while TotalCharge stays a nullable
    /// double; the shift and mod flags are nullable bools, so null is a third state beside true and
    /// false.
    /// </summary>
    [DataContract]
    public class PartiesCount
    {

        [DataMember]
        public string assigned { get; set; }
        [DataMember]
        public string unassigned { get; set; }
        [DataMember]
        public string overdue { get; set; }
        [DataMember]
        public string totalParties { get; set; }
        [DataMember]
        public string totalPassengers { get; set; }
        [DataMember]
        public string totalPartiesLeft { get; set; }
        [DataMember]
        public string totalPassengersLeft { get; set; }
        [DataMember]
        public List<UserRuleAccess> UserRuleslist { get; set; }
        [DataMember]
        public bool? ShiftIn { get; set; }
        [DataMember]
        public bool? ModStatus { get; set; }
        [DataMember]
        public bool? IsMod { get; set; }
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public double? TotalCharge { get; set; }
    }

    /// <summary>
    /// Groups parties under one ReservedTime; Parties is omitted when null, so an entry with no
    /// list serializes with only its ReservedTime.
    /// </summary>
    [DataContract]
    public class PartyTime
    {
        [DataMember]
        public string ReservedTime { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public List<LocationsFrom> Parties { get; set; }
    }

    /// <summary>
    /// Response envelope pairing ResposeCode and Description with one ParkingType; the member
    /// names, spelling included, become the keys in the output.
    /// </summary>
    [DataContract]
    public class ParkingTypeResult
    {
        [DataMember]
        public string ResposeCode { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public ParkingType data { get; set; }
    }
    /// <summary>
    /// Envelope for the grouped party list built from PartyAddress and its LocationFrom groups.
    /// </summary>
    [DataContract]
    public class PartiesResult
    {
        [DataMember]
        public string ResposeCode { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public PartyAddress data { get; set; }
    }
    /// <summary>
    /// Same envelope shape as PartiesResult but carrying FinalData, whose groups are LocationsFroms
    /// with a reserved time and count.
    /// </summary>
    public class PartiesResults
    {
        [DataMember]
        public string ResposeCode { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public FinalData data { get; set; }
    }
    /// <summary>
    /// Mirrors PartyAddress member for member except that LocFromTo holds LocationsFroms; it is
    /// likewise left out when null.
    /// </summary>
    [DataContract]
    public class FinalData
    {
        [DataMember(EmitDefaultValue = false)]
        public List<LocationsFroms> LocFromTo { get; set; }
        [DataMember]
        public List<PartyMessages> PartyMessageslist { get; set; }
        [DataMember]
        public List<PartysCounts> PickupAndDropoffCounts { get; set; }
        [DataMember]
        public string PartyAllcounts { get; set; }
    }
    /// <summary>
    /// Extends the LocationFrom shape with ReservedTime and ReservedCount, both strings, so each
    /// group also carries its time label and a count as text.
    /// </summary>
    [DataContract]
    public class LocationsFroms
    {
        [DataMember]
        public string LocFromTo { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string LocFromToheader { get; set; }
        [DataMember]
        public string ReservedTime { get; set; }
        [DataMember]
        public string ReservedCount { get; set; }
        [DataMember]
        public List<Parties> PartiesList { get; set; }
    }

    /// <summary>
    /// Bare envelope with a code and a description and no payload.
    /// </summary>
    [DataContract]
    public class Result
    {
        [DataMember]
        public string ResposeCode { get; set; }

        [DataMember]
        public string Description { get; set; }
    }

    /// <summary>
    /// Returns a list of FilterData rows beside the code and description.
    /// </summary>
    public class FilterResult
    {
        [DataMember]
        public string ResposeCode { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public List<FilterData> FilterData { get; set; }
    }

    /// <summary>
    /// Every member is non-nullable, so an unset flag reads false and an unset id reads 0; these
    /// flags have no third, unset state as the nullable Parties flags do.
    /// </summary>
    public class FilterData
    {
        [DataMember]
        public int Companyid { get; set; }
        [DataMember]
        public int UserId { get; set; }
        [DataMember]
        public string FilterName { get; set; }
        [DataMember]
        public string FromLocation { get; set; }
        [DataMember]
        public string ToLocation { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public bool Active { get; set; }
        [DataMember]
        public bool Gmap { get; set; }
        [DataMember]
        public bool Pickup { get; set; }
        [DataMember]
        public bool Pending { get; set; }
        [DataMember]
        public bool Complete { get; set; }
        [DataMember]
        public bool Cancel { get; set; }
        [DataMember]
        public bool Willcall { get; set; }
    }
    /// <summary>
    /// Unlike the other envelopes, this one names its code member ResponseCode, so its serialized
    /// key differs from the ResposeCode key used elsewhere.
    /// </summary>
    [DataContract]
    public class PartyResult
    {
        [DataMember]
        public string ResponseCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public Data data { get; set; }
    }

    /// <summary>
    /// Payload for PartyResult: PartyTime is omitted when null, while the message list, the counts
    /// list and PartyAllcounts are always written.
    /// </summary>
    [DataContract]
    public class Data
    {
        [DataMember(EmitDefaultValue = false)]
        public List<PartyTime> PartyTime { get; set; }
        [DataMember]
        public List<PartyMessages> PartyMessageslist { get; set; }
        [DataMember]
        public List<PartysCounts> PickupAndDropoffCounts { get; set; }
        [DataMember]
        public string PartyAllcounts { get; set; }

    }
}
