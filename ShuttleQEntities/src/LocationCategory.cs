/*
 * Describes a location category and the envelope that returns a list of categories under data,
 * alongside the usual response code and description.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class LocationCategory
    {
        [DataMember()]
        public String Name { get; set; }
        [DataMember()]
        public String CreatedBy { get; set; }
        [DataMember()]
        public int LocationId_Pk { get; set; }
        [DataMember()]
        public String CatCode { get; set; }
        /// <summary>
        /// Nullable while LocationId_Pk is not, so a category can carry no company at all.
        /// </summary>
        [DataMember()]
        public int? CompanyId_Fk { get; set; }
        [DataMember()]
        public string Code { get; set; }
    }

    public class LocationCategoryResult
    {
        [DataMember()]
        public String ResposeCode { get; set; }
        [DataMember()]
        public String Description { get; set; }
        [DataMember()]
        public List<LocationCategory> data { get; set; }
    }
}
