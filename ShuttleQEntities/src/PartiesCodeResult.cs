/*
 * Response envelope that returns a list of Parties in data, alongside the shared ResposeCode and
 * Description strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class PartiesCodeResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public List<Parties> data { get; set; }


    }
}
