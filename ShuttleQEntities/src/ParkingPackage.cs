/*
 * Defines response envelopes for the parking lookup lists. Each class pairs the ResposeCode and
 * Description fields with a list named data, typed to PackageEntity, PackageLocationEntity,
 * VehcileMake, VehcileModel or VehcileColor. None has a DataContract attribute, so
 * DataContractSerializer treats each as a plain type and writes all its public read/write
 * properties, marked or not.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace ShuttleQEntities
{
    public class ParkingPackage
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
        /// data is null until set, so callers should test for null as well as for an empty list.
        /// </summary>
        [DataMember]
        public List<PackageEntity> data
        {
            get;
            set;
        }


    }

    public class ParkingPackageLocation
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

        [DataMember]
        public List<PackageLocationEntity> data
        {
            get;
            set;
        }
    }

    public class ParkingMake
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

        [DataMember]
        public List<VehcileMake> data
        {
            get;
            set;
        }
    }

    public class ParkingModel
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

        [DataMember]
        public List<VehcileModel> data
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Has the same shape as the other envelopes, with VehcileColor entries in data; its
    /// Description and ResposeCode are read the same way.
    /// </summary>
    public class ParkingvechileColors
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

        [DataMember]
        public List<VehcileColor> data
        {
            get;
            set;
        }
    }
}
