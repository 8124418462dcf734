/*
 * Carries a status change for a party in GmaptoChange (status, company, party id and modifier),
 * and its reply in ChangestatusToGmapResult.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ShuttleQEntities
{
    [DataContract]
    public class ChangestatusToGmapResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
    }

    public class GmaptoChange {
        [DataMember]
        public int status { get; set; }
        /// <summary>
        /// CompanyId and PartyId are strings here, while status is an int.
        /// </summary>
        [DataMember]
        public string CompanyId { get; set; }
        [DataMember]
        public string PartyId { get; set; }
        [DataMember]
        public string ModifiedBy { get; set; }

    }

}
