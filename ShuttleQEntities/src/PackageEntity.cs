/*
 * Defines small lookup records for parking: packages, the link between a parking location and a
 * package type with both names, and vehicle makes, colors and models. Each is a DataContract, so
 * only its DataMember properties are serialized. VehcileModel carries a MakeId field, as
 * VehcileMake does.
 */
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
   [DataContract]
   public class PackageEntity
    {
        [DataMember]
        public int PackageId {
            get;
            set;
        }

        [DataMember]
        public string Name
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

        /// <summary>
        /// Status is a plain int with no values defined here, so 0 is both the unset default and a
        /// possible stored value.
        /// </summary>
        [DataMember]
        public int Status
        {
            get;
            set;
        }
    }

    [DataContract]
    public class PackageLocationEntity
    {
        /// <summary>
        /// Carries both the ids and the display names of a location and a package type, so each
        /// entry can be shown without a separate name lookup.
        /// </summary>
        [DataMember]
        public int ParkingLocationId
        {
            get;
            set;
        }

        [DataMember]
        public int ParkingPackageId
        {
            get;
            set;
        }

        [DataMember]
        public string ParkingTypeName
        {
            get;
            set;
        }

        [DataMember]
        public string ParkingLocationName
        {
            get;
            set;
        }
    }
    [DataContract]
    public class VehcileMake
    {
        [DataMember]
        public int MakeId
        {
            get;
            set;
        }

        [DataMember]
        public string Name
        {
            get;
            set;
        }

        [DataMember]
        public int Status
        {
            get;
            set;
        }


    }
    [DataContract]
    public class VehcileColor
    {
        [DataMember]
        public int ColorId
        {
            get;
            set;
        }

        [DataMember]
        public string  ColorName
        {
            get;
            set;
        }

        [DataMember]
        public int Status
        {
            get;
            set;
        }

    }
    /// <summary>
    /// MakeId and ModelId are plain ints, so a model read without them reads 0 rather than null.
    /// </summary>
    [DataContract]
    public class VehcileModel
    {
        [DataMember]
        public int  ModelId
        {
            get;
            set;
        }

        [DataMember]
        public int MakeId
        {
            get;
            set;
        }

        [DataMember]
        public string Name
        {
            get;
            set;
        }

    }
}
