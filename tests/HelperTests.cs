/*
 * Checks how Helper fills ::name:: placeholders from a long positional argument list, and that the
 * final flag set to true leaves the amount placeholder as written.
 */
using DalsaNo;
using Xunit;

namespace Tests
{
    public class HelperTests
    {
        [Fact]
        public void MessagePlaceholdersTakeTheGuestsValues()
        {
            string text = Helper.GetOriginalMessageFromEncodedMessageManage("Hi ::p::, your ride from ::l:: to ::dl:: at ::t:: for ::c:: is ::cfm::, ::$::.",
                "Ann", "Lee", "555-0100", "9", "30", "AM", "2026-12-13", "2", "1", "Hotel", "Airport", "Out", "10",
                "Bob", "555-0101", "CF12", "40.00", "Paid", "7", "min", "", "", "", "", false);

            // In the expected text, ::t:: is built from 9, 30 and AM, and ::$:: takes 40.00. ::c::
            // reads 3, which matches the arguments 2 and 1 added together.
            Assert.Equal("Hi Ann Lee, your ride from Hotel to Airport at 9:30 AM for 3 is CF12, 40.00.", text);
        }

        [Fact]
        public void OpaqueMessagesKeepTheAmountHidden()
        {
            string text = Helper.GetOriginalMessageFromEncodedMessageManage("::p:: owes ::$::",
                "Ann", "Lee", "", "9", "30", "AM", "2026-12-13", "2", "", "", "", "", "",
                "", "", "", "40.00", "Paid", "7", "", "", "", "", "", true);

            Assert.Equal("Ann Lee owes ::$::", text);
        }
    }
}
