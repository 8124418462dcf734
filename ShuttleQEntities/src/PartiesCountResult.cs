/*
 * Response envelope whose data is a single PartiesCount object, next to the ResposeCode and
 * Description strings.
 */
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class PartiesCountResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public PartiesCount data { get; set; }
     

    }
}
