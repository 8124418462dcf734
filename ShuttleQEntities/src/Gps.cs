/*
 * Defines the serializable shapes for GPS position reports and the envelopes that return them.
 * GpsResult and GpsListResult pair a ResposeCode and Description with a list of Gps or GpsList
 * rows. GpsAndriodResult instead carries one GpsAndriod whose named slots each hold a GpsMessage:
 * a Mesg text plus a list of GpslatLang points. GpsList repeats most Gps fields but has no user,
 * company or previous-position members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    /// <summary>
    /// With DataContract on the class, only members marked DataMember are serialized. Longitude and
    /// Latitude are non-nullable doubles, so an unset position is written as 0 rather than left
    /// out.
    /// </summary>
    [DataContract]
    public class Gps
    {
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string CompanyId { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public double Longitude { get; set; }
        [DataMember]
        public double Latitude { get; set; }
        [DataMember]
        public string RecordType { get; set; }
        [DataMember]
        public string PartyId { get; set; }
        [DataMember]
        public bool? Status { get; set; }
        [DataMember]
        public string DriverName { get; set; }
        [DataMember]
        public DateTime? CreatedDate { get; set; }
        [DataMember]
        public string LastRecord { get; set; }
        /// <summary>
        /// PrevLongitude and PrevLatitude sit beside the current coordinates on the same record
        /// and, like them, read 0 when never assigned.
        /// </summary>
        [DataMember]
        public double PrevLongitude { get; set; }
        [DataMember]
        public double PrevLatitude { get; set; }
    }

    [DataContract]
    public class GpsResult
    {

        [DataMember]
        public string ResposeCode { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public List<Gps> data { get; set; }
    }

    [DataContract]
    public class GpsAndriodResult
    {

        [DataMember]
        public string ResposeCode { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public GpsAndriod data { get; set; }
    }

    [DataContract]
    public class GpsAndriod
    {
        /// <summary>
        /// EmitDefaultValue = false on every slot means a null GpsMessage is left out of the
        /// output, so a response carries only the filled slots; setting just PickedUp, for example,
        /// yields an object with that one key.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public GpsMessage StartingPoint { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public GpsMessage AutoRefresh { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public GpsMessage DriverLogout { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public GpsMessage PickedUp { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public GpsMessage DroppedOff { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public GpsMessage Gmap { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public GpsMessage InTransit { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public GpsMessage UndoInTransit { get; set; }
        /// <summary>
        /// The attribute still applies to UserLoggedIn across the blank line that follows it.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]

        public GpsMessage UserLoggedIn { get; set; }
    }

    public class GpslatLang
    {
        [DataMember]
        public double Longitude { get; set; }
        [DataMember]
        public double Latitude { get; set; }
        [DataMember]
        public string Message { get; set; }
    }

    [DataContract]
    public class GpsMessage
    {
        [DataMember]
        public string Mesg { get; set; }

        [DataMember]
        public List<GpslatLang> LatLong { get; set; }
    }

    /// <summary>
    /// The class is marked DataContract but none of its properties carry DataMember, so a
    /// data-contract serializer writes neither Mesg nor LatLong and an instance serializes as an
    /// empty object.
    /// </summary>
    [DataContract]
    public class Empty
    {
        public string Mesg { get; set; }

        public List<GpslatLang> LatLong { get; set; }
    }


    [DataContract]
    public class GpsList
    {
        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public double Longitude { get; set; }
        [DataMember]
        public double Latitude { get; set; }
        [DataMember]
        public string RecordType { get; set; }
        [DataMember]
        public string PartyId { get; set; }
        [DataMember]
        public bool? Status { get; set; }
        [DataMember]
        public string DriverName { get; set; }
        /// <summary>
        /// CreatedDate is text here, unlike the DateTime? on Gps, so the code that fills it decides
        /// the date format.
        /// </summary>
        [DataMember]
        public string CreatedDate { get; set; }
        [DataMember]
        public string LastRecord { get; set; }
    }

    [DataContract]
    public class GpsListResult
    {
        [DataMember]
        public string ResposeCode { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public List<GpsList> data { get; set; }
    }
}
