/*
 * Row shape of the USP_Mobile_Get_PaymentOptions function import. CreatedDate is non-nullable,
 * unlike ModifiedDate, so each row needs a value for it.
 */
using System;
using ShuttleQEntities;

namespace ShuttleQDAL
{
  public class USP_Mobile_Get_PaymentOptions_Result
  {
    public string Name { get; set; }
    public int Id { get; set; }
    public int TypeId_Fk { get; set; }
    public int CompanyId_Fk { get; set; }
    public Nullable<bool> Status { get; set; }
    public string CreatedBy { get; set; }
    public System.DateTime CreatedDate { get; set; }
    public string ModifiedBy { get; set; }
    public Nullable<System.DateTime> ModifiedDate { get; set; }
  }
}
