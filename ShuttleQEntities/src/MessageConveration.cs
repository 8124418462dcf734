/*
 * Message thread data: MessageConverationResult wraps a list of MessageConveration entries under
 * the shared ResposeCode and Description pair. Each entry records one message with sender and
 * recipient strings, its party and company, a status and audit fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    public class MessageConverationResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public List<MessageConveration> data { get; set; }
    }

    [DataContract]
    public class MessageConveration
    {
        /// <summary>
        /// The only int member; every other field, including PartyId_Fk and CreatedDate, is a
        /// string.
        /// </summary>
        [DataMember]
        public int MessageId_Pk { get; set; }
        [DataMember]
        public string From { get; set; }
        [DataMember]
        public string To { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string PartyId_Fk { get; set; }
        [DataMember]
        public string Status { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public string CreatedDate { get; set; }
        [DataMember]
        public string ModifiedBy { get; set; }
        [DataMember]
        public string PartyName { get; set; }
        [DataMember]
        public string CompanyName { get; set; }
    }
}
