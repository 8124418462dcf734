/*
 * Holds payment data shapes: CreditCardPaymentResult carries a response code and description back
 * from a card charge, and StripePaymentDetails carries the card, amount and currency sent in for
 * one.
 */
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    public class CreditCardPaymentResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
    }

    /// <summary>
    /// Card number, CVV and gratuity are strings while Amount is a decimal, so any sum of gratuity
    /// and Amount needs the gratuity parsed first.
    /// </summary>
    [DataContract]
    public class StripePaymentDetails
    {
        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string CreditCardNo { get; set; }
        [DataMember]
        public long ExpMonth { get; set; }
        [DataMember]
        public long ExpYear { get; set; }
        [DataMember]
        public string Cvv { get; set; }
        [DataMember]
        public decimal Amount { get; set; }
        [DataMember]
        public string Currency { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string AddlGratuiaty { get; set; }
    }
}
