/*
 * Dashboard response: DashboardResult wraps ResposeCode and Description around a
 * DashbordsubResult, whose only member is the PartiesList of DeskParties rows.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    public class DashbordsubResult
    {
        [DataMember]
        public List<DeskParties> PartiesList { get; set; }
    }
    public class DashboardResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public DashbordsubResult data { get; set; }
    }
}
