/*
 * Holds a parking permit record and its response envelope. ParkingPermit holds guest, vehicle,
 * stay, charge and status fields for one permit. ParkingInfoResult returns a single permit in data
 * alongside the ResposeCode and Description pair. Members marked EmitDefaultValue = false are left
 * out of serialized output when they hold their default. The plainly marked members are written
 * even when null.
 */
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class ParkingPermit
    {
        /// <summary>
        /// With EmitDefaultValue = false an id of 0 is left out of the output, and a payload
        /// without it reads back as 0, so a permit not yet stored travels with no id at all.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int ParkingPermitId_Pk { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? PartyId_Fk { get; set; }
        [DataMember]
        public string FolioNo { get; set; }
        /// <summary>
        /// Check-in and check-out are strings with no format enforced here, so the reader must
        /// parse them and agree on the format with the writer.
        /// </summary>
        [DataMember]
        public string CheckinDate { get; set; }
        [DataMember]
        public string CheckOutDate { get; set; }
        [DataMember]
        public string Make { get; set; }
        [DataMember]
        public string Model { get; set; }
        [DataMember]
        public string Color { get; set; }
        /// <summary>
        /// Charged is a double while taxAmount and the other cost fields are decimals, so combining
        /// them needs an explicit conversion.
        /// </summary>
        [DataMember]
        public double? Charged { get; set; }
        [DataMember]
        public string ParkingSpaceNo { get; set; }
        [DataMember]
        public string Notes { get; set; }
        /// <summary>
        /// Nullable and not emitted when null, so a null status and an absent member look the same
        /// once serialized.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? Status { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string CreatedBy { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string CreatedDate { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string ModifiedBy { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string ModifiedDate { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string FirstName { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string LastName { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Email { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Phone { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string Barcode { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? CompanyId_Fk { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string InternalNotes { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? ParkingTypeId { get; set; }
        /// <summary>
        /// PaymentStatus and TagNumber are written even when null, unlike most of the neighbouring
        /// members.
        /// </summary>
        [DataMember]
        public string PaymentStatus { get; set; }
        [DataMember]
        public string TagNumber { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? Size { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? adultCount { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? childCount { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? luggageCount { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string keyTagNumber { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? TransportTypeId { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? ParkingLocationId { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public bool? IsVechileDetails { get; set; }
        /// <summary>
        /// The tax, discount and per-item cost amounts are nullable decimals left out when null;
        /// nothing in this class ties them to Charged.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public decimal? taxAmount { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string AccountRefNumber { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal? ServiceTaxAmount { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public int? discounttype { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal? discountamount { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal? luggagecost { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal? passengercost { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public decimal? parkingcost { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string CommonId { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public string DailCode { get; set; }
        [DataMember]
        public string ParkingStatus { get; set; }
        [DataMember]
        public string ParkingDays { get; set; }
        [DataMember]
        public string LocationName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string ParkingSpaces { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Description { get; set; }
        [DataMember]
        public string ParkingTypeName { get; set; }

    }

    /// <summary>
    /// Has no DataContract attribute, so DataContractSerializer treats it as a plain type and
    /// writes all of its public properties.
    /// </summary>
    public class ParkingInfoResult
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public ParkingPermit data { get; set; }

    }
}
