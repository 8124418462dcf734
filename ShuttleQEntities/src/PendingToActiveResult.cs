/*
 * Reply with ResposeCode, Description and a PickupAndDropoffCounts list, matching the shape of
 * GmapResult and PartyStatusResult.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    public class PendingToActiveResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        
        [DataMember]
        public List<PartysCounts> PickupAndDropoffCounts { get; set; }
     

    }
}
