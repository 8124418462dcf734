/*
 * Data contract describing a barcode as two strings: its UniqueCode and a Type label.
 */
using System;
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    [DataContract]
    public class BarCode
    {
        [DataMember]
        public string UniqueCode { get; set; }
        [DataMember]
        public string Type { get; set; }

    }
}
