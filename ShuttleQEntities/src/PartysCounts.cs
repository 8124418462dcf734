/*
 * Three count values, MyDropOff, MyPickUp and Gmap, each held as a string rather than a number.
 */
using System.Runtime.Serialization;

namespace ShuttleQEntities
{
    public class PartysCounts
    {
        [DataMember]
        public string MyDropOff { get; set; }
        [DataMember]
        public string MyPickUp { get; set; }
        [DataMember]
        public string Gmap { get; set; }

    }
}
