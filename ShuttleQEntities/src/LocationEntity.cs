/*
 * Defines a location record with address, notes, contact and coordinate fields. It also defines
 * LocationResult, whose data member holds a list of locations beside the usual response code and
 * description.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class Location
    {
        /// <summary>
        /// Both key fields are non-nullable ints, so an unset value serializes as 0 rather than
        /// being left out.
        /// </summary>
        [DataMember()]
        public int LocationId_Fk { get; set; }
        [DataMember()]
        public int CompanyId_Fk { get; set; }
        [DataMember()]
        public string LocationName { get; set; }
        [DataMember()]
        public string Code { get; set; }
        [DataMember()]
        public string Address { get; set; }
        [DataMember()]
        public string LocationPoint { get; set; }
        [DataMember()]
        public string PickupNotes { get; set; }
        [DataMember()]
        public string DropOffNotes { get; set; }
        [DataMember()]
        public String Phone { get; set; }
        [DataMember()]
        public string Url { get; set; }
        /// <summary>
        /// Latitude and Longitude are strings, and so is LocationPoint. Any numeric parsing or
        /// range check belongs to the code that reads them.
        /// </summary>
        [DataMember()]
        public String Latitude { get; set; }
        [DataMember()]
        public String Longitude { get; set; }


    }

    [DataContract]
    public class LocationResult
    {
        [DataMember()]
        public String ResposeCode { get; set; }
        [DataMember()]
        public String Description { get; set; }
        /// <summary>
        /// Null unless set, so an unset list and an empty list serialize differently.
        /// </summary>
        [DataMember()]
        public List<Location> data { get; set; }
    }
}
