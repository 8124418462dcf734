namespace ShuttleQEntities
{
    /// <summary>
    /// Party totals of a list. AllAssignmentsByDate declares a list of it and fills nothing in, so
    /// it has no members yet.
    /// </summary>
    public class TotalCounts
    {
    }
}
