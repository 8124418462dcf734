/*
 * Defines the request and result shapes for changing many reservations in one call. ResBulkUpdate
 * carries the company, a partyIds string naming the reservations, and new values for date, time,
 * locations, driver, phone, wait, room and notes. It also carries a bool flag named after each of
 * those fields, plus flags for text, email and driver notification. ReservationBulkUpdateResult
 * returns the ResposeCode and Description pair.
 */
using System.Web;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class ResBulkUpdate
    {
        /// <summary>
        /// companyId is nullable, so a request may arrive without one.
        /// </summary>
        [DataMember]
        public int? companyId { get; set; }
        /// <summary>
        /// partyIds is one string, not a list; how the ids are separated is left to the code that
        /// builds and reads it.
        /// </summary>
        [DataMember]
        public string partyIds { get; set; }
        [DataMember]
        public string FromLocation { get; set; }
        [DataMember]
        public string toLocation { get; set; }
        [DataMember]
        public string ReservationDate { get; set; }
        [DataMember]
        public string ReservationTime { get; set; }
        [DataMember]
        public string Driver { get; set; }
        [DataMember]
        public string PhoneNumber { get; set; }
        [DataMember]
        public string QuotedWait { get; set; }
        [DataMember]
        public string RoomNumber { get; set; }
        [DataMember]
        public string InternalNote { get; set; }
        [DataMember]
        public string ExternalNote { get; set; }

        [DataMember]
        public string ModifiedBy { get; set; }
        /// <summary>
        /// The flags are plain bools, so any flag missing from the input reads false.
        /// </summary>
        [DataMember]
        public bool chkDate { get; set; }
        [DataMember]
        public bool chkTime { get; set; }
        [DataMember]
        public bool chkFrom { get; set; }
        [DataMember]
        public bool chkTo { get; set; }
        [DataMember]
        public bool chkDriver { get; set; }
        [DataMember]
        public bool chkPhnNnum { get; set; }
        [DataMember]
        public bool chkRoom { get; set; }
        [DataMember]
        public bool chkIntNotes { get; set; }
        [DataMember]
        public bool chkExtNotes { get; set; }
        [DataMember]
        public bool chkquoted { get; set; }
        [DataMember]
        public bool chkSendText { get; set; }
        [DataMember]
        public bool chkSendEmail { get; set; }
        [DataMember]
        public bool chkNotifyDriver { get; set; }

    }

    [DataContract]
    public class ReservationBulkUpdateResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
    }

}
