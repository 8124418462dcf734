/*
 * Response carrying ResposeCode, Description and a PickupAndDropoffCounts list of PartysCounts
 * entries, with no other payload.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    public class GmapResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        
        [DataMember]
        public List<PartysCounts> PickupAndDropoffCounts { get; set; }
     

    }
}
