/*
 * Cancellation contracts: PartyCancelResult is a code-and-description reply, and PartyCancelList
 * holds one integer PartyId per entry.
 */
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class PartyCancelResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        
    }
    [DataContract]
    public class PartyCancelList
    {
        [DataMember]
        public int PartyId { get; set; }
    }
}
