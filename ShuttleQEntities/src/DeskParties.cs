/*
 * Flat record for one party that gathers booking, guest, driver, location, flight, timing, payment
 * and display fields into a single object. DashbordsubResult carries a list of these objects. Most
 * value-type members are nullable, so a missing value stays null instead of becoming zero. Many
 * dates and times travel as strings, while a few use DateTime? or TimeSpan?.
 */
using System;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    public class DeskParties
    {
        [DataMember]
        public string AccountRefNumber { get; set; }

        [DataMember]
        public string Activity { get; set; }

        /// <summary>
        /// Nullable, like ChildCount and Size, so an unknown count serializes as null rather than
        /// 0.
        /// </summary>
        [DataMember]
        public int? AdultCount { get; set; }

        [DataMember]
        public string AlternatePhone { get; set; }

        [DataMember]
        public bool? BabySeat { get; set; }

        /// <summary>
        /// Held as a string, so its format is whatever the producer writes; CreatedDate, by
        /// contrast, is a typed DateTime?.
        /// </summary>
        [DataMember]
        public string Booking_Date { get; set; }

        [DataMember]
        public int? ChildCount { get; set; }

        [DataMember]
        public string Code { get; set; }

        [DataMember]
        public string CommandType { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public DateTime? CreatedDate { get; set; }

        [DataMember]
        public string Direction { get; set; }

        [DataMember]
        public string Driver { get; set; }

        /// <summary>
        /// Nullable, so a party with no driver can carry null here. Driver, DriverName and
        /// DriverPhone are separate strings, and this class does not keep them in step with this
        /// id.
        /// </summary>
        [DataMember]
        public int? DriverId_Fk { get; set; }

        [DataMember]
        public string DriverName { get; set; }

        [DataMember]
        public string DriverPhone { get; set; }

        [DataMember]
        public int? DriverStatus { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string FlightNUmber { get; set; }

        [DataMember]
        public string FlightNumberDeparture { get; set; }

        /// <summary>
        /// The only TimeSpan member; FlightNUmber and FlightNumberDeparture beside it are plain
        /// strings.
        /// </summary>
        [DataMember]
        public TimeSpan? FlightTime { get; set; }

        [DataMember]
        public string FolioNo { get; set; }

        [DataMember]
        public string FreeSMSEmail { get; set; }

        [DataMember]
        public int? FromId { get; set; }

        [DataMember]
        public string LastName { get; set; }

        /// <summary>
        /// Latitude and Longitude are both strings, so any numeric parsing or range check falls to
        /// the consumer.
        /// </summary>
        [DataMember]
        public string Latitude { get; set; }

        [DataMember]
        public string LOC { get; set; }

        [DataMember]
        public int? LocationId_Fk { get; set; }

        [DataMember]
        public string LocFrom { get; set; }

        [DataMember]
        public string LocFromTo { get; set; }

        [DataMember]
        public string LocTo { get; set; }

        [DataMember]
        public string Longitude { get; set; }

        [DataMember]
        public bool? MakeActive { get; set; }

        [DataMember]
        public string ModifiedBy { get; set; }

        [DataMember]
        public DateTime? ModifiedDate { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string navurl { get; set; }

        [DataMember]
        public string navurl2 { get; set; }

        [DataMember]
        public bool? NoPhone { get; set; }

        [DataMember]
        public string Notes { get; set; }

        [DataMember]
        public string ExternalNotes { get; set; }

        [DataMember]
        public DateTime? NotFoundEntryDate { get; set; }

        [DataMember]
        public string ParkingType { get; set; }

        /// <summary>
        /// Non-nullable, so an unset instance reports 0 rather than null. It is one of only two
        /// plain int members.
        /// </summary>
        [DataMember]
        public int PartyId_Pk { get; set; }

        [DataMember]
        public string PartyName { get; set; }

        [DataMember]
        public string PartyType { get; set; }

        [DataMember]
        public int? PartyTypeId_Fk { get; set; }

        [DataMember]
        public int? PaymentOption { get; set; }

        [DataMember]
        public bool? Pet { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }

        [DataMember]
        public string PickedupTime { get; set; }

        [DataMember]
        public string QuotedWait { get; set; }

        /// <summary>
        /// ReservationDateTime, ReserveTime, Reserve_day_format, Res_Hours and Res_Minutes are
        /// independent strings. Nothing here derives one from another, so whoever fills the object
        /// must keep them consistent.
        /// </summary>
        [DataMember]
        public string ReservationDateTime { get; set; }

        [DataMember]
        public string ReserveTime { get; set; }

        [DataMember]
        public string Reserve_day_format { get; set; }

        [DataMember]
        public string Res_Hours { get; set; }

        [DataMember]
        public string Res_Minutes { get; set; }

        /// <summary>
        /// The date part is typed DateTime?, while ReturnTime below is a separate string.
        /// </summary>
        [DataMember]
        public DateTime? ReturnDate { get; set; }

        [DataMember]
        public string ReturnTime { get; set; }

        [DataMember]
        public int? RoleId_Fk { get; set; }

        [DataMember]
        public string RoomNumber { get; set; }

        [DataMember]
        public int? Size { get; set; }

        [DataMember]
        public string SMSProvider { get; set; }

        [DataMember]
        public int? Status { get; set; }

        /// <summary>
        /// The other non-nullable int. Unlike the nullable LocationId_Fk, it defaults to 0 when not
        /// set.
        /// </summary>
        [DataMember]
        public int SubLocationId_Pk { get; set; }

        [DataMember]
        public int? timeDisappearfromGmap { get; set; }

        [DataMember]
        public int? TimeWarn { get; set; }

        [DataMember]
        public int? ToId { get; set; }

        /// <summary>
        /// Nullable double; null means no charge value was supplied.
        /// </summary>
        [DataMember]
        public double? TotalCharge { get; set; }

        [DataMember]
        public string TransportationType { get; set; }

        [DataMember]
        public int? TripId_Fk { get; set; }

        [DataMember]
        public string TripName { get; set; }

        [DataMember]
        public int? UserId_Pk { get; set; }

        [DataMember]
        public bool? VIP { get; set; }

        /// <summary>
        /// Wait is a nullable int, while WaitDHM and WaitingColor are strings that this class never
        /// computes from Wait.
        /// </summary>
        [DataMember]
        public int? Wait { get; set; }

        [DataMember]
        public string WaitDHM { get; set; }

        [DataMember]
        public bool? WheelChair { get; set; }

        [DataMember]
        public string WaitingColor { get; set; }
        /// <summary>
        /// PickupAirlineUrl and DropoffAirlineUrl are plain strings, with no format checking here.
        /// </summary>
        [DataMember]
        public string PickupAirlineUrl { get; set; }
        [DataMember]
        public string DropoffAirlineUrl { get; set; }

    }
}
