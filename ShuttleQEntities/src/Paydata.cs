/*
 * Holds the PaymetTypes and Gratuiaty lists that PaymentResult returns in its data member.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class Paydata
    {
        [DataMember]
        public List<PaymetTypes> PaymentTypelist { get; set; }

        [DataMember]
        public List<Gratuiaty> GratuiatyList { get; set; }
    }
}
