/*
 * Declares six static flags shared by every instance, plus one per-instance string.
 */
using ShuttleQDAL;

namespace DalsaNo
{
    public partial class GetAllAssignmentsBal
    {
        static bool _seeAssigned;
        static bool _seeUnassigned;
        static bool _seeOthers;
        static bool _isDirectDropOff;
        static bool _remove;
        static bool _edit;
        /// <summary>
        /// Instance field, null by default, unlike the shared static flags.
        /// </summary>
        string driverId1;
    }
}
