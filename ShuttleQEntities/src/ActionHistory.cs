/*
 * Data contract for one action-history entry: a message with party, user, company and identifier
 * strings, and an IsRead flag.
 */
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class ActionHistory
    {
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string PartyId { get; set; }
        [DataMember]
        public string UserName { get; set; }
        [DataMember]
        public string IsRead { get; set; }
        [DataMember]
        public string Identifier { get; set; }
        [DataMember]
        public string CompanyId { get; set; }
    }
}
