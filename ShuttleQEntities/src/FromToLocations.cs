/*
 * Holds location records and two response envelopes. FromToLocations holds a location and a
 * sub-location together with their keys, notes and audit fields. FromToLactionResult wraps a list
 * of them with the ResposeCode and Description pair that the other result classes in this
 * namespace also carry. PaymentResult uses the same pair around a Paydata payload.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    public class FromToLocations
    {

        [DataMember]
        public string Location
        {
            get;
            set;
        }

        [DataMember]
        public string SubLocation
        {
            get;
            set;
        }

        [DataMember]
        public string SubLocationCategory
        {
            get;
            set;
        }

        [DataMember]
        public string LPoint
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a record where this was never set reads null rather than false; code
        /// testing it has to choose how null counts.
        /// </summary>
        [DataMember]
        public bool? IsDefault
        {
            get;
            set;
        }

        [DataMember]
        public string CreatedBy
        {
            get;
            set;
        }

        [DataMember]
        public DateTime? CreatedDate
        {
            get;
            set;
        }

        [DataMember]
        public string ModifiedBy
        {
            get;
            set;
        }

        [DataMember]
        public DateTime? ModifiedDate
        {
            get;
            set;
        }

        /// <summary>
        /// Both keys are plain ints: when absent from the input they read 0, which cannot be told
        /// apart from a key of 0.
        /// </summary>
        [DataMember]
        public int SubLocationId_Pk
        {
            get;
            set;
        }

        [DataMember]
        public int LocationId_Pk
        {
            get;
            set;
        }

        [DataMember]
        public string CatCode
        {
            get;
            set;
        }
        [DataMember]
        public int? CompanyId_Fk
        {
            get;
            set;
        }
        [DataMember]
        public string SubLocNotes
        {
            get;
            set;
        }
        [DataMember]
        public string SubLocDropoffNotes
        {
            get;
            set;
        }
        [DataMember]
        public string Code
        {
            get;
            set;
        }

        [DataMember]
        public bool? IsAirline
        {
            get;
            set;
        }
    }

    public class FromToLactionResult
    {
        [DataMember]
        public string ResposeCode
        {
            get;
            set;
        }

        [DataMember]
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Null when never assigned, so a missing list and an empty list are two different states
        /// for a caller to check.
        /// </summary>
        [DataMember]
        public List<FromToLocations> FromToLocations
        {
            get;
            set;
        }
    }

    public class PaymentResult
    {
        [DataMember]
        public string ResposeCode
        {
            get;
            set;
        }

        [DataMember]
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Serialized under the lowercase name data, since DataMember takes the property name when
        /// no Name is given.
        /// </summary>
        [DataMember]
        public Paydata data
        {
            get;
            set;
        }
    }
}
