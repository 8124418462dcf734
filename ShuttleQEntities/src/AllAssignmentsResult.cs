/*
 * Response envelope for assignments. A ResposeCode and Description pair wraps a PartyData payload,
 * which groups lists keyed by time, party message lists, pickup and dropoff counts, and one
 * overall count string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    public class PartyData
    {
     
        /// <summary>
        /// EmitDefaultValue = false asks the data-contract serializer to leave this list out when
        /// it is null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public List<PartyTime> DataByTIme { get; set; }
        [DataMember]
        public List<PartyMessages> PartyMessageslist { get; set; }
        [DataMember]
        public List<PartysCounts> PickupAndDropoffCounts { get; set; }
        [DataMember]
        public string PartyAllcounts { get; set; }
    }
    
    [DataContract]
    public class AllAssignmentsResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public PartyData data { get; set; }
        

    }
}
