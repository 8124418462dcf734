/*
 * Row shape returned by the USP_Get_From_OR_To_Locations function import on the entity context,
 * with one object per result row.
 */
using System;
using ShuttleQEntities;

namespace ShuttleQDAL
{
  public class USP_Get_From_OR_To_Locations_Result
  {
    public string Location { get; set; }
    public string SubLocation { get; set; }
    public string SubLocationCategory { get; set; }
    public string LPoint { get; set; }
    public Nullable<bool> IsDefault { get; set; }
    public string CreatedBy { get; set; }
    public Nullable<System.DateTime> CreatedDate { get; set; }
    public string ModifiedBy { get; set; }
    public Nullable<System.DateTime> ModifiedDate { get; set; }
    /// <summary>
    /// Both key ids are non-nullable, so every returned row needs a value in each, or reading the
    /// result throws.
    /// </summary>
    public int SubLocationId_Pk { get; set; }
    public int LocationId_Pk { get; set; }
    public string CatCode { get; set; }
    public Nullable<int> CompanyId_Fk { get; set; }
    public string SubLocNotes { get; set; }
    public string SubLocDropoffNotes { get; set; }
    public string Code { get; set; }
    public Nullable<bool> IsAirline { get; set; }
  }
}
