/*
 * Defines OtherDriverList, the item type that both Drivers and Driverothers hold in lists. Also
 * defines two envelopes that carry only a response code and a description.
 */
using System;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class OtherDriverList
    {
        [DataMember()]
        public String CompanyId { get; set; }
        [DataMember()]
        public String Name { get; set; }
        [DataMember()]
        public String Code { get; set; }
        [DataMember()]
        public String Description { get; set; }
        [DataMember()]
        public String Status { get; set; }
        /// <summary>
        /// A string like Drivers.UserId, so the two can be compared without conversion.
        /// </summary>
        [DataMember()]
        public String UserId { get; set; }
    }


    [DataContract]
    public class OtherDriverListResult
    {
        [DataMember()]
        public String ResposeCode { get; set; }
        [DataMember()]
        public String Description { get; set; }
    }
    [DataContract]
    public class DriverVehicleResult
    {
        [DataMember()]
        public String ResposeCode { get; set; }
        [DataMember()]
        public String Description { get; set; }
    }
}
