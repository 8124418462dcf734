/*
 * Response envelope that pairs ResposeCode and Description with a single BarCode payload in data,
 * which stays null unless set.
 */
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class BarcodeResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public BarCode data { get; set; }
    }
}
