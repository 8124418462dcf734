/*
 * Response envelope with the same shape as PartiesCodeResult: ResposeCode, Description and a list
 * of Parties in data.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class PartyCount 
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public List<Parties> data { get; set; }


    }
}
