/*
 * Defines the request and reply shapes of a conversion call. ConvertionInputs carries the company,
 * parties, date, time, driver and status values in, and Convertions returns a response code with a
 * description.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ShuttleQEntities
{
    [DataContract]
    public class ConvertionInputs
    {
        [DataMember]
        public string PartyIds { get; set; }
        [DataMember]
        public int CompanyId { get; set; }
        [DataMember]
        public string BookingDate { get; set; }
        [DataMember]
        public string Time { get; set; }
        [DataMember]
        public string PartyTypeId { get; set; }
        [DataMember]
        public string DriverId { get; set; }
        [DataMember]
        public string QuotedWait { get; set; }
        [DataMember]
        public string ModifiedBy { get; set; }
        [DataMember]
        public string Status { get; set; }
        [DataMember]
        public string CompanyKey { get; set; }
        /// <summary>
        /// No Name is given, so the wire key keeps this lower-case spelling, and clients must send
        /// commandType and notifyGuest exactly as cased.
        /// </summary>
        [DataMember]
        public string commandType { get; set; }
        [DataMember]
        public bool notifyGuest { get; set; }
    }

    [DataContract]
    public class Convertions
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
    }


}
