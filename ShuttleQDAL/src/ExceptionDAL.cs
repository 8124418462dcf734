/*
 * Writes one exception record to the ExceptionLogs set of the entity context; ExceptionLog carries
 * the passed text fields as a row with a creation time.
 */
using ShuttleQEntities;
using System;

namespace ShuttleQDAL
{
  public class ExceptionDAL
  {
    public static void Exception(string Message, string Source, string TargetSite, string StackTrace, string FileName, string method_name)
    {
      // A new context per call saves the row on its own, and a failing SaveChanges throws back to
      // the caller.
      ShuttleMobileEntities _ctx = new ShuttleMobileEntities();
      ExceptionLog _logger = new ExceptionLog();
      _logger.Message = Message;
      _logger.Source = Source;
      _logger.TargetSite = TargetSite;
      _logger.StrackTrace = StackTrace;
      _logger.File = FileName;
      _logger.MethodName = method_name;
      _logger.CreatedDate = DateTime.Now.AddHours(0);
      _ctx.ExceptionLogs.Add(_logger);
      _ctx.SaveChanges();
    }
  }

  public class ExceptionLog
  {
    public int Id { get; set; }
    public string Message { get; set; }
    public string Source { get; set; }
    public string TargetSite { get; set; }
    public string StrackTrace { get; set; }
    public string File { get; set; }
    public string MethodName { get; set; }
    public Nullable<DateTime> CreatedDate { get; set; }
  }
}
