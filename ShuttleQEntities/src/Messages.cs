/*
 * Plain class with no serialization attributes that holds one message record: sender and recipient
 * text, the body, nullable ids, status and read flags, and created and modified audit fields;
 * MessageId_Pk alone is non-nullable and reads 0 until set.
 */
using System;

namespace ShuttleQEntities
{
    public class Messages
    {
        public int MessageId_Pk { get; set; }

        public string From { get; set; }

        public string To { get; set; }
        public string Message { get; set; }

        public int? ReceiverId_Fk { get; set; }
        public int? PartyId_Fk { get; set; }
        public int? Status { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime? ModifiedDate { get; set; }

        public bool? IsRead { get; set; }
        public string identifier { get; set; }
        public int? companyId { get; set; }

        public string CommunicationType { get; set; }

        public string ActionType { get; set; }
    }
}
