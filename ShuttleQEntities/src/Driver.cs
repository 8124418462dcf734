/*
 * Defines the serializable shapes for driver records, the response envelopes that return them,
 * notification messages and a name and id pair for payment types. Most envelope classes follow one
 * pattern: a response code string, a description string and a payload member. DriversListResult
 * wraps a Driverothers payload, which groups driver lists, other-driver lists, from-to locations
 * and a quote time. NotificationResult wraps Notifications, which holds the message list. The
 * classes have no behavior or shared state, so their attributes and property names make up the
 * whole contract.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class Drivers
    {
        /// <summary>
        /// Order = 1 puts UserId after every member that has no explicit Order, because the data
        /// contract serializer writes unordered members first, alphabetically, and then the ordered
        /// ones.
        /// </summary>
        [DataMember(Order = 1)]
        public String UserId { get; set; }
        [DataMember()]
        public String RoleId { get; set; }
        [DataMember()]
        public String CompanyId { get; set; }
        [DataMember()]
        public String FirstName { get; set; }
        [DataMember()]
        public String MiddleName { get; set; }
        [DataMember()]
        public String LastName { get; set; }
        [DataMember()]
        public String Phone { get; set; }
        [DataMember()]
        public String Email { get; set; }
        [DataMember()]
        public String DriverName { get; set; }
        [DataMember()]
        public String Password { get; set; }
        [DataMember()]
        public String Status { get; set; }
        [DataMember()]
        public String CreatedBy { get; set; }
        /// <summary>
        /// Nullable, so a missing date stays null instead of defaulting to DateTime.MinValue;
        /// ModifiedDate works the same way.
        /// </summary>
        [DataMember()]
        public DateTime? CreatedDate { get; set; }
        [DataMember()]
        public String ModifiedBy { get; set; }
        [DataMember()]
        public DateTime? ModifiedDate { get; set; }
        /// <summary>
        /// CanBeDriver, WorkingRole and ShiftIn are nullable, so readers must treat null as a third
        /// state distinct from 0 or false.
        /// </summary>
        [DataMember()]
        public int? CanBeDriver { get; set; }
        [DataMember()]
        public int? WorkingRole { get; set; }
        [DataMember()]
        public bool? ShiftIn { get; set; }
        [DataMember()]
        public String RoleName { get; set; }
        [DataMember()]
        public String RoleCode { get; set; }
        [DataMember()]
        public String CompanyName { get; set; }
        [DataMember()]
        public String DeviceTocken { get; set; }

        /// <summary>
        /// Uses the same OtherDriverList type as Driverothers.OtherDrivers, so that shape can
        /// appear nested per driver or at the payload level.
        /// </summary>
        [DataMember()]
        public List<OtherDriverList> OtherDrivers { get; set; }
    }
    [DataContract]
    public class DriversListResult
    {
        /// <summary>
        /// No Name is given, so each property name is also its serialized element name, and
        /// renaming ResposeCode here or in any other envelope changes what clients must read.
        /// </summary>
        [DataMember()]
        public String ResposeCode { get; set; }
        [DataMember()]
        public String Description { get; set; }
        /// <summary>
        /// The payload is a single Driverothers object rather than a list, so every list the
        /// response returns sits inside it.
        /// </summary>
        [DataMember()]
        public Driverothers data { get; set; }
    }
    [DataContract]
    public class PaymetTypes
    {


        [DataMember()]
        public String Name { get; set; }
        [DataMember()]
        public int Id { get; set; }

    }
    [DataContract]
    public class Driverothers
    {

        [DataMember()]
        public List<Drivers> DriversList { get; set; }
        /// <summary>
        /// The attribute still applies to OtherDrivers despite the blank line between them.
        /// </summary>
        [DataMember()]

        public List<OtherDriverList> OtherDrivers { get; set; }
        [DataMember()]
        public List<FromToLocations> FromToLocations { get; set; }
        /// <summary>
        /// Kept as a string, so no time or duration format is enforced here.
        /// </summary>
        [DataMember()]
        public String QuoateTime { get; set; }


    }


    [DataContract]
    public class NotificationResult
    {
        [DataMember()]
        public String ResposeCode { get; set; }
        [DataMember()]
        public String Description { get; set; }

        [DataMember()]
        public Notifications data { get; set; }

    }
    /// <summary>
    /// Holds the message list that NotificationResult exposes as its data member.
    /// </summary>
    public class Notifications
    {
        [DataMember()]
        public List<NotificationMessage> NotificationMessage { get; set; }
    }


    [DataContract]
    public class NotificationMessage
    {
        [DataMember()]
        public int CompanyId { get; set; }
        [DataMember()]
        public int PartyId { get; set; }
        [DataMember()]
        public String Message { get; set; }
        [DataMember()]
        public String From { get; set; }
        [DataMember()]
        public String To { get; set; }
        [DataMember()]
        public String SentUser { get; set; }
        /// <summary>
        /// CreatedDate and MessageLength are strings, unlike the DateTime? dates on Drivers, so
        /// their format depends on whatever code fills them.
        /// </summary>
        [DataMember()]
        public String CreatedDate { get; set; }
        [DataMember()]
        public string Status { get; set; }
        [DataMember()]
        public string ActionType { get; set; }
        [DataMember()]
        public string CommunicationType { get; set; }
        [DataMember()]
        public string DriverName { get; set; }
        [DataMember()]
        public string PartyName { get; set; }
        [DataMember()]
        public string MessageLength { get; set; }
        [DataMember()]
        public string Segment { get; set; }

    }

    /// <summary>
    /// Returns a vehicle list and a single account record together in one response.
    /// </summary>
    public class DriverVehicleDataResult
    {
        [DataMember()]
        public String ResposeCode { get; set; }
        [DataMember()]
        public String Description { get; set; }
        [DataMember()]
        public List<VehicleData> VehicleData { get; set; }


        [DataMember()]
        public UserAccount DriverData { get; set; }



    }
    /// <summary>
    /// Carries only a code and a description, with no payload.
    /// </summary>
    [DataContract]
    public class ShiftInStatusResult
    {
        [DataMember()]
        public String ResposeCode { get; set; }
        [DataMember()]
        public String Description { get; set; }
    }




}
