/*
 * Holds two small contracts. PaymentStatus carries a payment type and a code as strings, and
 * PaymentStatusResult is a code-and-description reply with no payload.
 */
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class PaymentStatus
    {
        [DataMember]
        public string PaymentType { get; set; }
        [DataMember]
        public string Code { get; set; }

    }
    public class PaymentStatusResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
   
    }
}
