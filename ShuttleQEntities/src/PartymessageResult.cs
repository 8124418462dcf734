/*
 * Code-and-description reply for a party message request, with no data payload.
 */
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    public class PartymessageResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
       

    }
}
