/*
 * Status response with the same shape as GmapResult: ResposeCode, Description and a
 * PickupAndDropoffCounts list of PartysCounts.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    public class PartyStatusResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        
        [DataMember]
        public List<PartysCounts> PickupAndDropoffCounts { get; set; }
     

    }
}
