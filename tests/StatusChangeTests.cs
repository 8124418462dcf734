/*
 * Runs the assignment service's status changes against a real database and checks both the
 * response codes and the stored rows. The constructor seeds a fresh company with its key, two
 * users and two places for each test. Party inserts a row in a chosen state, and Items builds the
 * list a client would send. Items may disagree with the row on purpose, to test refusals of stale
 * requests. Each test calls one service operation (one goes through the hosted HTTP service), then
 * reads Party, PartyHistory, DriverHistory and TX_Message back through Field and Count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalsaNo.Services.AllAssignments;
using ShuttleQEntities;
using Xunit;

namespace Tests
{
    public class StatusChangeTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own service object and
        /// runs the constructor's seeding again.
        /// </summary>
        readonly IAllAssignments service = new AllAssignments();
        readonly int company, driver, other, from, to;
        /// <summary>
        /// The key that NewCompany hands back for this company; tests swap in another company's key
        /// or an unknown string to get the 105 and 103 refusals.
        /// </summary>
        readonly string key;

        public StatusChangeTests()
        {
            // A new company per test lets the company-scoped Count queries see only the rows this
            // test created.
            company = Db.NewCompany(out key);
            // Adding the company id makes the user names differ on every run against the same
            // database.
            driver = Db.NewUser(company, "dan" + company, "secret");
            other = Db.NewUser(company, "eve" + company, "secret");
            from = Db.NewPlace(company, "Bay Hotel");
            to = Db.NewPlace(company, "City Airport");
        }

        /// <summary>
        /// A party whose code is "c" and its id, as Items sends it.
        /// </summary>
        int Party(int status, int driverId, int payment = 57)
        {
            // The code column is only set afterwards, because the "c" + id code needs the id that
            // this insert returns.
            int id = Db.NewParty(company, Guid.NewGuid().ToString("N"), from, to, status, driverId);
            Db.Execute("UPDATE Party SET Code = CONCAT('c', PartyId_Pk), PaymentOption = @p0, TotalCharge = 25.50 WHERE PartyId_Pk = @p1", payment, id);
            return id;
        }

        /// <summary>
        /// Takes flat triples of id, status and driver, e.g. Items(4, 7, 2, 9, 5, 2) gives two
        /// parties, 4 at status 7 and 9 at status 5; a length that is not a multiple of three
        /// throws IndexOutOfRangeException.
        /// </summary>
        static List<Parties> Items(params int[] idStatusDriver)
        {
            var items = new List<Parties>();
            for (int i = 0; i < idStatusDriver.Length; i += 3)
                items.Add(new Parties { PartyId = idStatusDriver[i], Status = idStatusDriver[i + 1], DriverId = idStatusDriver[i + 2], PaymentOption = 57, Code = "c" + idStatusDriver[i] });
            return items;
        }

        /// <summary>
        /// Returns DBNull.Value for a NULL column, which the undo tests assert on directly.
        /// </summary>
        static object Field(string column, int party) => Db.Scalar("SELECT " + column + " FROM Party WHERE PartyId_Pk = @p0", party);

        static long Count(string sql, params object[] values) => Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM " + sql, values));

        /// <summary>
        /// A scan carries only the code, so the service must look the party up by code and decide
        /// the step from the stored state.
        /// </summary>
        static BarCode Scan(int party) => new BarCode { UniqueCode = "c" + party, Type = "SCAN" };

        [Fact]
        public void BarcodeScanPicksUpThenDropsOffAndRecordsBoth()
        {
            int party = Party(7, -1);

            // The same scan is sent twice: the first call picks up, and the second, seeing the new
            // stored state, drops off.
            var pickup = service.UpdateParty(Scan(party), company.ToString(), "Android", key, driver.ToString(), "-80.1", "25.7");
            var dropoff = service.UpdateParty(Scan(party), company.ToString(), "Android", key, driver.ToString(), "-80.2", "25.8");

            Assert.Equal("1", pickup.ResposeCode);
            Assert.Equal("Picked Up", pickup.data.Single().PartyStatus);
            Assert.Equal(driver, pickup.data.Single().DriverId);
            Assert.Equal("Party dropped off", dropoff.Description);
            Assert.Equal(6, Convert.ToInt32(Field("Status", party)));
            // OFFSET 0 and then OFFSET 1 read the two history rows in insertion order, so the
            // pickup entry must be written before the dropoff entry.
            Assert.Equal(new[] { "Picked Up", "Dropped Off" }, new[] { 1, 2 }.Select(n => (string)Db.Scalar("SELECT NewValue FROM PartyHistory WHERE PartyId_Fk = @p0 ORDER BY PartyHistoryId_Pk LIMIT 1 OFFSET " + (n - 1), party)));
            Assert.Equal(2L, Count("DriverHistory WHERE PartyId_Fk = @p0 AND UserId_Fk = @p1 AND Message IN ('Picked up', 'Dropped Off')", party, driver));
        }

        [Fact]
        public void BarcodeScanRefusesWhatItMayNotChange()
        {
            // Payment 58 instead of the default 57 is what makes this party unpaid; statuses 8 and
            // 6 are the cancelled and dropped-off states the later asserts expect.
            int unpaidParty = Party(5, driver, 58), cancelled = Party(8, driver), dropped = Party(6, driver);
            // The second company exists only to supply a real key that belongs to a different
            // company.
            Db.NewCompany(out string otherKey);

            var unpaid = service.UpdateParty(Scan(unpaidParty), company.ToString(), "Android", key, driver.ToString(), "0", "0");
            Func<int, string, string> code = (p, k) => service.UpdateParty(Scan(p), company.ToString(), "Android", k, driver.ToString(), "0", "0").ResposeCode;

            // The unpaid refusal still returns the party, including its charge, so the client can
            // show what is owed.
            Assert.Equal("106", unpaid.ResposeCode);
            Assert.Equal(25.5, unpaid.data.Single().TotalCharge);
            // Expected codes: 107 for a cancelled party, 108 for a dropped-off one, 105 for party
            // 0 (no row has code "c0"), and 103 for another company's key.
            Assert.Equal(new[] { "107", "108", "105", "103" }, new[] { code(cancelled, key), code(dropped, key), code(0, key), code(unpaidParty, otherKey) });
            // Zero history rows proves that no refused scan wrote anything.
            Assert.Equal(0L, Count("PartyHistory WHERE CompanyId_Fk = @p0", company));
        }

        [Fact]
        public void DriverPicksUpAndDropsOffWithHistoryAndCounts()
        {
            int party = Party(7, driver);

            // The item statuses, 7 for the pickup and 5 for the dropoff, match the stored state
            // before each call, so neither call is turned away as stale.
            var pickup = service.UpdatePartyStatus(Items(party, 7, driver), "Android", key, company.ToString(), driver.ToString(), "PICKUP", "-80", "25", "dan", "5", "t");
            var dropoff = service.UpdatePartyStatus(Items(party, 5, driver), "Android", key, company.ToString(), driver.ToString(), "DROPOFF", "-80", "25", "dan", "6", "t");

            // The count string changes from "1(2)" after pickup to "0(0)" after dropoff.
            Assert.Equal("1(2)", pickup.PickupAndDropoffCounts.Single().MyDropOff);
            Assert.Equal("0(0)", dropoff.PickupAndDropoffCounts.Single().MyDropOff);
            Assert.Equal(6, Convert.ToInt32(Field("Status", party)));
            Assert.NotNull(Field("PickedupTime", party));
            Assert.NotNull(Field("DroppedOffTime", party));
            // The pickup history message begins with the user name passed in the call.
            Assert.Equal(1L, Count("PartyHistory WHERE PartyId_Fk = @p0 AND Message LIKE 'Party Pickup is done by dan%'", party));
            Assert.Equal(1L, Count("DriverHistory WHERE PartyId_Fk = @p0 AND Message = 'Dropped Off'", party));
        }

        [Fact]
        public void DropOffAndInTransitAskBeforeTakingAnotherDriversOrUnpaidParty()
        {
            int unpaid = Party(5, driver, 58), others = Party(5, other);
            var items = Items(unpaid, 5, driver);
            // Items always sends payment 57, so it is overwritten here to match the unpaid row.
            items[0].PaymentOption = 58;

            var notPaid = service.UpdatePartyStatus(items, "Android", key, company.ToString(), driver.ToString(), "DROPOFF", "0", "0", "dan", "6", "t");
            var notMine = service.UpdatePartyStatus(Items(others, 5, other), "Android", key, company.ToString(), driver.ToString(), "DROPOFF", "0", "0", "dan", "6", "t");
            var transit = service.ChangePartytoInTransit(Items(others, 5, other), "Android", key, company.ToString(), driver.ToString(), "0", "0", "dan", "5", "t");

            // 116 asks before dropping an unpaid party; 111 asks before acting on another driver's
            // party, both for dropoff and for in-transit.
            Assert.Equal(new[] { "116", "111", "111" }, new[] { notPaid.ResposeCode, notMine.ResposeCode, transit.ResposeCode });
            // Status and the in-transit flag are unchanged, so a 111 prompt comes before any
            // write.
            Assert.Equal(5, Convert.ToInt32(Field("Status", others)));
            Assert.Equal(0, Convert.ToInt32(Field("InTransit", others)));
        }

        [Fact]
        public void ChangePendingMovesPartiesToPendingUnlessOneIsPickedUp()
        {
            int active = Party(7, driver), picked = Party(5, driver);

            // One picked-up party (status 5) in the batch refuses the whole batch with 113.
            var refused = service.ChangePending(Items(active, 7, driver, picked, 5, driver), company.ToString(), driver.ToString(), "dan", "0", "0", "Android", key, "t");
            var done = service.ChangePending(Items(active, 7, driver), company.ToString(), driver.ToString(), "dan", "0", "0", "Android", key, "t");

            Assert.Equal("113", refused.ResposeCode);
            Assert.Equal("1", done.ResposeCode);
            // The active party ends pending at 59, while the picked-up party from the refused
            // batch is still 5.
            Assert.Equal(new[] { 59, 5 }, new[] { active, picked }.Select(p => Convert.ToInt32(Field("Status", p))));
            // Moving to pending keeps the assigned driver.
            Assert.Equal(driver, Convert.ToInt32(Field("DriverId_Fk", active)));
            Assert.Equal(1L, Count("DriverHistory WHERE PartyId_Fk = @p0 AND Message = 'Pending'", active));
        }

        [Fact]
        public void PendingToActiveActivatesAndGivesThePartyToAnyAvailableDriver()
        {
            int pending = Party(59, driver), active = Party(7, driver);

            var result = service.PendingToActive(Items(pending, 59, driver), company.ToString(), "-2", "15", "mia", "Dispatch", "Android", key);
            var refused = service.PendingToActive(Items(active, 7, driver), company.ToString(), "-2", "15", "mia", "Dispatch", "Android", key);

            Assert.Equal("1", result.ResposeCode);
            // Activation is refused with 110 when the party is not pending.
            Assert.Equal("110", refused.ResposeCode);
            Assert.Equal(new[] { 7, -2, 15 }, new[] { "Status", "DriverId_Fk", "QuotedWait" }.Select(c => Convert.ToInt32(Field(c, pending))));
            // A single activation writes three history rows.
            Assert.Equal(3L, Count("PartyHistory WHERE PartyId_Fk = @p0", pending));
            Assert.Equal(7, Convert.ToInt32(Field("Status", active)));
            int named = Party(59, driver);
            var noTemplate = service.PendingToActive(Items(named, 59, driver), company.ToString(), other.ToString(), "15", "mia", "Dispatch", "Android", key);
            Assert.Equal("101", noTemplate.ResposeCode);
            Assert.Equal(other, Convert.ToInt32(Field("DriverId_Fk", named)));
        }

        [Fact]
        public void UndoPickupPutsPickedUpPartiesBackToActive()
        {
            int a = Party(5, driver), b = Party(5, driver), c = Party(7, driver);

            // One item that is not picked up refuses the batch with 116.
            var notAll = service.UndoPickup(Items(a, 5, driver, c, 7, driver), company.ToString(), "Android", key, "mia");
            // Here the item claims c is picked up while its row is still active, giving 104; a
            // stays picked up, since the next call succeeds on it.
            var stale = service.UndoPickup(Items(a, 5, driver, c, 5, driver), company.ToString(), "Android", key, "mia");
            var done = service.UndoPickup(Items(a, 5, driver, b, 5, driver), company.ToString(), "Android", key, "mia");

            Assert.Equal(new[] { "116", "104", "1" }, new[] { notAll.ResposeCode, stale.ResposeCode, done.ResposeCode });
            Assert.Equal(new[] { 7, 7 }, new[] { a, b }.Select(p => Convert.ToInt32(Field("Status", p))));
            // Undoing the pickup clears the pickup time back to NULL.
            Assert.Equal(DBNull.Value, Field("PickedupTime", b));
            Assert.Equal(1L, Count("PartyHistory WHERE PartyId_Fk = @p0 AND Message LIKE 'Party Undo-Pickup%'", b));
        }

        [Fact]
        public void InTransitAndItsUndoSetAndClearTheFlagAndNoTextGoesOut()
        {
            int party = Party(7, driver);
            Db.Execute("INSERT INTO Notification (CompanyId_Fk, TypeId, Message) VALUES (@p0, 80, 'Hi ::p::, your driver is on the way.')", company);

            var transit = service.ChangePartytoInTransit(Items(party, 7, driver), "Android", key, company.ToString(), driver.ToString(), "-80", "25", "dan", "5", "t");
            var inTransit = Convert.ToInt32(Field("InTransit", party));
            // The undo is made by the other user; the party's driver stays, and the undo history
            // row is filed under the user who undid it.
            var undo = service.UndoInTransit(Items(party, 5, driver), company.ToString(), other.ToString(), "eve", "-80", "25", "Android", key, "t");

            Assert.Equal("1", transit.ResposeCode);
            Assert.Equal("1", undo.ResposeCode);
            Assert.Equal(1, inTransit);
            Assert.Equal(new[] { 0, 5, driver }, new[] { "InTransit", "Status", "DriverId_Fk" }.Select(c => Convert.ToInt32(Field(c, party))));
            Assert.Equal(new[] { "In-Transit", "Undo In-Transit" }, new[] { driver, other }.Select(u => (string)Db.Scalar("SELECT Message FROM DriverHistory WHERE PartyId_Fk = @p0 AND UserId_Fk = @p1 LIMIT 1", party, u)));
            Assert.Equal(0L, Count("TX_Message WHERE companyId = @p0", company));
        }

        [Fact]
        public void UndoDroppedOffKeepsTheDriverAndPickupTimeAndDropsTheDropOffTime()
        {
            int party = Party(6, other);
            // A fixed pickup time is set so the test can check that the undo keeps it while
            // clearing the dropoff time.
            Db.Execute("UPDATE Party SET PickedupTime = '2026-01-02 09:30', DroppedOffTime = NOW() WHERE PartyId_Pk = @p0", party);

            var result = service.UndoDroppedOff(Items(party, 6, other), "Android", key, company.ToString(), driver.ToString(), "UNDODROPOFF", "0", "0", "mia", "5");

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(new[] { 5, other }, new[] { "Status", "DriverId_Fk" }.Select(c => Convert.ToInt32(Field(c, party))));
            Assert.Equal(new DateTime(2026, 1, 2, 9, 30, 0), Field("PickedupTime", party));
            Assert.Equal(DBNull.Value, Field("DroppedOffTime", party));
            Assert.Equal(1L, Count("PartyHistory WHERE PartyId_Fk = @p0 AND Message LIKE 'Party Undo-Dropoff%'", party));
        }

        [Fact]
        public void UndoCancelledRestoresThePartyOnlyWithItsOwnCompanysKey()
        {
            int party = Party(8, other);
            Db.NewCompany(out string otherKey);

            var wrongCompany = service.UndoCancelled(Items(party, 8, other), "Android", otherKey, company.ToString(), driver.ToString(), "UNDOCANCELLED", "0", "0", "mia", "7");
            var wrongKey = service.UndoCancelled(Items(party, 8, other), "Android", "no-such-key", company.ToString(), driver.ToString(), "UNDOCANCELLED", "0", "0", "mia", "7");
            var done = service.UndoCancelled(Items(party, 8, other), "Android", key, company.ToString(), driver.ToString(), "UNDOCANCELLED", "0", "0", "mia", "7");

            // Another company's key gives 105, an unknown key 103, and only this company's own key
            // succeeds.
            Assert.Equal(new[] { "105", "103", "1" }, new[] { wrongCompany.ResposeCode, wrongKey.ResposeCode, done.ResposeCode });
            // The restored party is back at status 7 with its driver unchanged.
            Assert.Equal(new[] { 7, other }, new[] { "Status", "DriverId_Fk" }.Select(c => Convert.ToInt32(Field(c, party))));
        }

        [Fact]
        public void CancelCancelsThePartiesAndTheGuestsTextStaysBehindThePackage()
        {
            int a = Party(7, driver), b = Party(5, driver);
            Db.Execute("INSERT INTO Notification (CompanyId_Fk, TypeId, Message) VALUES (@p0, 82, 'Hi ::p::, ride ::cfm:: is cancelled.')", company);

            // The guest's dial code is read from App_Data of the hosted services, so this goes
            // through the host.
            var result = Http.Post<PartyCancelResult>("/AllAssignments/AllAssignments.svc/PartyCancel?CompanyId=" + company + "&DeviceType=Android&Key=" + key + "&UserName=mia", Items(a, 7, driver, b, 5, driver));

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(new[] { 8, 8 }, new[] { a, b }.Select(p => Convert.ToInt32(Field("Status", p))));
            // Each of the two cancelled parties gets its own "without Refund" history row.
            Assert.Equal(2L, Count("PartyHistory WHERE CompanyId_Fk = @p0 AND Message LIKE 'Party Cancelled without Refund%'", company));
            Assert.Equal(0L, Count("TX_Message WHERE companyId = @p0", company));
        }

        [Fact]
        public void CancelRefusesCancelledOrDroppedOffPartiesAndAWrongKey()
        {
            int cancelled = Party(8, driver), dropped = Party(6, driver), active = Party(7, driver);
            // Items always claims status 7, so any refusal comes from the stored row or the key.
            Func<int, string, string> cancel = (p, k) => service.PartyCancel(Items(p, 7, driver), company.ToString(), "Android", k, "mia").ResposeCode;

            Assert.Equal(new[] { "107", "108", "103" }, new[] { cancel(cancelled, key), cancel(dropped, key), cancel(active, "no-such-key") });
            // The refused dropped-off and active parties keep their stored statuses 6 and 7.
            Assert.Equal(new[] { 6, 7 }, new[] { dropped, active }.Select(p => Convert.ToInt32(Field("Status", p))));
        }
    }
}
