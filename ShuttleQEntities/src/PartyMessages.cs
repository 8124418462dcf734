/*
 * Data contract for one message tied to a button. It pairs ButtonText with the Message body, an
 * EmailSubject, type and status strings, and audit fields.
 */
using System;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class PartyMessages
    {
        [DataMember]
        public string ButtonMessageId { get; set; }
        [DataMember]
        public string CompanyId { get; set; }
        [DataMember]
        public string ButtonText { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string Status { get; set; }
        [DataMember]
        public string TypeId { get; set; }
        [DataMember]
        public string MessageType { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        /// <summary>
        /// CreatedDate and ModifiedDate are DateTime? and may be null, while the matching CreatedBy
        /// and ModifiedBy fields are strings.
        /// </summary>
        [DataMember]
        public DateTime? CreatedDate { get; set; }
        [DataMember]
        public DateTime? ModifiedDate { get; set; }
        [DataMember]
        public string ModifiedBy { get; set; }
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public string EmailSubject { get; set; }
    }
}
