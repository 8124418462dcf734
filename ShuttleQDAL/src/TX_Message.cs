/*
 * Entity class for the message table, which the context exposes as the TX_Message set; the model's
 * mapping ties its properties to columns.
 */
namespace ShuttleQDAL
{
  using System;

  public class TX_Message
  {
    public int MessageId_Pk { get; set; }
    public string From { get; set; }
    public string To { get; set; }
    public string Message { get; set; }
    public Nullable<int> ReceiverId_Fk { get; set; }
    public Nullable<int> PartyId_Fk { get; set; }
    public Nullable<int> Status { get; set; }
    public string CreatedBy { get; set; }
    public Nullable<System.DateTime> CreatedDate { get; set; }
    public string ModifiedBy { get; set; }
    public Nullable<System.DateTime> ModifiedDate { get; set; }
    public Nullable<bool> IsRead { get; set; }
    public string identifier { get; set; }
    public Nullable<int> companyId { get; set; }
    public string CommunicationType { get; set; }
    public string ActionType { get; set; }
    /// <summary>
    /// Segment is a plain int, so a null in its column makes materialization throw.
    /// </summary>
    public int Segment { get; set; }
  }
}
