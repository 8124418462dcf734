/*
 * Row shape returned by the context's Get_PartyIconList function import, one object per result
 * row.
 */
using ShuttleQEntities;

namespace ShuttleQDAL
{
  public class Get_PartyIconList_Result
  {
    public string Name { get; set; }
    public string Image { get; set; }
    public int IconId { get; set; }
    public int PartyId_Fk { get; set; }
    public int PartyIconId_Pk { get; set; }
    public int IconList_PK { get; set; }
  }
}
