/*
 * Holds a reservation record and its nested response. Reservation holds one party's booking: guest
 * contact, counts, pickup and drop-off places, driver, flight, payment, navigation and
 * accessibility fields. ReservationResult wraps a ReservationsubResult in data, which holds
 * PartiesList, so readers reach the parties through result.data.PartiesList. Every member other
 * than PartyId_Pk is nullable or a string, so an absent value reads null.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Runtime.Serialization;


namespace ShuttleQEntities
{
    [DataContract]
    public class Reservation
    {
        /// <summary>
        /// PartyId_Pk is the one non-nullable member, so a party read without it reads 0.
        /// </summary>
        [DataMember]
        public int PartyId_Pk { get; set; }

        [DataMember]
        public int? Setting { get; set; }
        [DataMember]
        public string PartyName { get; set; }
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public string CommonId { get; set; }
        [DataMember]
        public string FolioNo { get; set; }
        [DataMember]
        public string Direction { get; set; }
        [DataMember]
        public string TransportationType { get; set; }
        [DataMember]
        public int? TimeWarn { get; set; }
        [DataMember]
        public string PartyType { get; set; }
        [DataMember]
        public int? TimeUntilReserver { get; set; }
        [DataMember]
        public string Activity { get; set; }
        /// <summary>
        /// Reservation time and date-time are strings, while ReturnDate, DroppedOffTime and the
        /// audit dates are DateTime?, so code comparing them must parse the strings first.
        /// </summary>
        [DataMember]
        public string ReservationTime { get; set; }
        [DataMember]
        public string ReservationDateTime { get; set; }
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
        public bool? VIP { get; set; }
        [DataMember]
        public string Email { get; set; }
        /// <summary>
        /// Booking_Date and Booking_DateForSort are separate strings; as strings they sort by
        /// characters rather than by date unless the text is written in a form that sorts that way.
        /// </summary>
        [DataMember]
        public string Booking_Date { get; set; }
        [DataMember]
        public string Booking_DateForSort { get; set; }
        /// <summary>
        /// Res_Minutes and Res_Hours are separate nullable ints; nothing in this class keeps
        /// minutes below 60 or ties them to ReservationTime.
        /// </summary>
        [DataMember]
        public int? Res_Minutes { get; set; }
        [DataMember]
        public int? Res_Hours { get; set; }
        [DataMember]
        public string QuotedWait { get; set; }
        [DataMember]
        public int? AdultCount { get; set; }
        [DataMember]
        public int? ChildCount { get; set; }
        [DataMember]
        public string RoomNumber { get; set; }
        [DataMember]
        public int? PartyTypeId_Fk { get; set; }
        [DataMember]
        public string Notes { get; set; }
        [DataMember]
        public DateTime? ReturnDate { get; set; }
        [DataMember]
        public string ReturnTime { get; set; }
        [DataMember]
        public int? Status { get; set; }
        /// <summary>
        /// PickedupTime is a string but DroppedOffTime is a DateTime?, so the two ends of a trip
        /// need different handling when compared or formatted.
        /// </summary>
        [DataMember]
        public string PickedupTime { get; set; }
        [DataMember]
        public DateTime? DroppedOffTime { get; set; }
        [DataMember]
        public string Reserve_day_format { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public DateTime? CreatedDate { get; set; }
        [DataMember]
        public string ModifiedBy { get; set; }
        [DataMember]
        public DateTime? ModifiedDate { get; set; }
        [DataMember]
        public string FlightNumberDeparture { get; set; }
        [DataMember]
        public int? LocationId_Fk { get; set; }
        [DataMember]
        public int? Size { get; set; }
        [DataMember]
        public string Driver { get; set; }
        [DataMember]
        public int? RoleId_Fk { get; set; }
        [DataMember]
        public int? DriverId_Fk { get; set; }
        [DataMember]
        public int? UserId_Pk { get; set; }
        /// <summary>
        /// Pickup and drop-off each have their own group: an id, sub-location, location and point
        /// for the from side, then the same four for the to side. LocFrom, LocTo and LocFromTo are
        /// further strings with no link to these enforced here.
        /// </summary>
        [DataMember]
        public int? FromId { get; set; }
        [DataMember]
        public string FSubLocation { get; set; }
        [DataMember]
        public string FLocation { get; set; }
        [DataMember]
        public string FLocationPoint { get; set; }
        [DataMember]
        public int? ToId { get; set; }
        [DataMember]
        public string TSubLocation { get; set; }
        [DataMember]
        public string TLocation { get; set; }
        [DataMember]
        public string TLocationPoint { get; set; }
        [DataMember]
        public string LocFrom { get; set; }
        [DataMember]
        public string LocTo { get; set; }
        [DataMember]
        public string LocFromTo { get; set; }
        [DataMember]
        public string DriverPhone { get; set; }
        [DataMember]
        public string SMSProvider { get; set; }
        [DataMember]
        public string FreeSMSEmail { get; set; }
        [DataMember]
        public int? RowNumber { get; set; }
        /// <summary>
        /// TotalCharge is a double, so summing it with decimal amounts needs an explicit
        /// conversion.
        /// </summary>
        [DataMember]
        public double? TotalCharge { get; set; }
        [DataMember]
        public int? PaymentOption { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string CommandType { get; set; }
        [DataMember]
        public int? TripId_Fk { get; set; }
        [DataMember]
        public string TripName { get; set; }


        /// <summary>
        /// FlightNUmber sits alongside FlightNumberDeparture, and both are plain strings.
        /// FlightTime is a nullable TimeSpan, so it holds a time span without any date.
        /// </summary>
        [DataMember]
        public string FlightNUmber { get; set; }
        [DataMember]
        public TimeSpan? FlightTime { get; set; }
        [DataMember]
        public int? TransportationId { get; set; }
        [DataMember]
        public int? LuggageCount { get; set; }
        [DataMember]
        public string navurl { get; set; }
        [DataMember]
        public string navurl2 { get; set; }
        [DataMember]
        public string AccountRefNumber { get; set; }
        [DataMember]
        public string Longitude { get; set; }
        [DataMember]
        public string Latitude { get; set; }
        [DataMember]
        public bool? MakeActive { get; set; }
        /// <summary>
        /// The wheelchair, baby seat and pet flags are nullable, so null stays distinct from false.
        /// </summary>
        [DataMember]
        public bool? WheelChair { get; set; }
        [DataMember]
        public bool? BabySeat { get; set; }
        [DataMember]
        public bool? Pet { get; set; }
        [DataMember]
        public string ParkingType { get; set; }


        [DataMember]
        public string PickupAirlineUrl { get; set; }

        [DataMember]
        public string DropoffAirlineUrl { get; set; }

        [DataMember]
        public string ExternalNotes { get; set; }






    }

    /// <summary>
    /// Carries the parties one level down, in data.PartiesList, and either level may be null when
    /// not set.
    /// </summary>
    public class ReservationResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public ReservationsubResult data { get; set; }


    }

    /// <summary>
    /// Holds the list of parties returned in ReservationResult.data.
    /// </summary>
    public class ReservationsubResult
    {
        [DataMember]
        public List<Reservation> PartiesList { get; set; }

        
    }
}
