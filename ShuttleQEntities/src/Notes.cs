/*
 * Shapes a notes lookup reply. Notes wraps a response code and description around two lists, one
 * of InternalNotes and one of ExternalNotes, and the two element types have identical member sets.
 * Neither list gets a default, so an unset list stays null on the wire rather than becoming an
 * empty array.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace ShuttleQEntities

{
    [DataContract]
    public class Notes
    {
        [DataMember]
        public string ResposeCode { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public List<InternalNotes> InternalNotes { get; set; }
        [DataMember]
        public List<ExternalNotes> ExternalNotes { get; set; }
    }
    /// <summary>
    /// Has no [DataContract] attribute, unlike Notes, so it is serialized under the rules for plain
    /// types rather than those for contract types. Keep this choice in step with ExternalNotes if
    /// the two are to stay interchangeable.
    /// </summary>
    public class InternalNotes
    {
        [DataMember]
        public int NoteId_Pk { get; set; }
        [DataMember]
        public string NotesName { get; set; }
        [DataMember]
        public string NotesDescription { get; set; }
        [DataMember]
        public string IntNotes { get; set; }
        [DataMember]
        public string ExtNotes { get; set; }
        [DataMember]
        public bool status { get; set; }
        [DataMember]
        public int CompanyId_Fk { get; set; }
        [DataMember]
        public string CreatedDate { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public string ModifiedBy { get; set; }
        [DataMember]
        public string ModifiedDate { get; set; }
    }
    /// <summary>
    /// Same members as InternalNotes, field for field and with the same names, so either can be
    /// filled member by member from the other.
    /// </summary>
    public class ExternalNotes
    {
        [DataMember]
        public int NoteId_Pk { get; set; }
        [DataMember]
        public string NotesName { get; set; }
        [DataMember]
        public string NotesDescription { get; set; }
        [DataMember]
        public string IntNotes { get; set; }
        [DataMember]
        public string ExtNotes { get; set; }
        [DataMember]
        public bool status { get; set; }
        [DataMember]
        public int CompanyId_Fk { get; set; }
        [DataMember]
        public string CreatedDate { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        [DataMember]
        public string ModifiedBy { get; set; }
        [DataMember]
        public string ModifiedDate { get; set; }
    }


}
