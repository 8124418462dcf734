/*
 * Runs the assignment service in process against the database Db writes to, and checks the rows
 * each call leaves behind. The constructor gives each test a fresh company with its key, two
 * places and a driver named dan. Party inserts parties between those places, and Item wraps a
 * party id into the Parties entry the service takes. Get, Count and MyPickups read the results
 * back. Each test calls one service method, sometimes several times in a set order, and asserts
 * the response code or description along with the stored driver, status, time and history columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalsaNo.Services.AllAssignments;
using ShuttleQEntities;
using Xunit;

namespace Tests
{
    public class AssignmentTests
    {
        readonly IAllAssignments service = new AllAssignments();
        readonly int company, from, to, dan;
        readonly string key;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own company, key,
        /// places and dan, and never sees another test's parties.
        /// </summary>
        public AssignmentTests()
        {
            company = Db.NewCompany(out key);
            from = Db.NewPlace(company, "Grand Hotel");
            to = Db.NewPlace(company, "Airport");
            dan = Db.NewUser(company, "dan", "x");
        }

        string C => company.ToString();

        /// <summary>
        /// The defaults are the same as NewParty's: status 7, driver -1 and type 11. Every party
        /// runs from Grand Hotel to Airport.
        /// </summary>
        int Party(string code, int status = 7, int driver = -1, int type = 11) => Db.NewParty(company, code, from, to, status, driver, type);

        /// <summary>
        /// Reads Code back from the row so the entry matches the stored party. The tests pass the
        /// same driver and status the row was created with, so the item agrees with the database.
        /// </summary>
        static Parties Item(int id, int driver = -1, int status = 7) =>
            new Parties { PartyId = id, DriverId = driver, Status = status, Code = (string)Db.Scalar("SELECT Code FROM Party WHERE PartyId_Pk = @p0", id), PhoneNumber = "555-0199" };

        static List<Parties> Items(params Parties[] items) => items.ToList();

        /// <summary>
        /// Every assignment is made as company C from "Android" with the test's own key and "disp"
        /// as modifier. The driver goes in as a string, so the tests can also pass "-1" and "-2".
        /// </summary>
        AssignDriverResult Assign(string driver, bool notify, params Parties[] items) => service.AssignDriver(items.ToList(), driver, "", notify, C, "Android", key, "disp");

        /// <summary>
        /// Always acts as dan at coordinates "0","0". The key is a parameter so that a test can
        /// send one the company does not have.
        /// </summary>
        GmapResult Gmap(string companyKey, params Parties[] items) => service.ChangeGmap(items.ToList(), C, dan.ToString(), "dan", "0", "0", "Android", companyKey, "");

        /// <summary>
        /// The column name is pasted into the SQL and only constants from these tests reach it.
        /// Assert.Equal compares the boxed result with Equals, so an expected int matches only when
        /// the column reads back as Int32, and true only when it reads back as bool.
        /// </summary>
        static object Get(string column, int party) => Db.Scalar("SELECT " + column + " FROM Party WHERE PartyId_Pk = @p0", party);

        /// <summary>
        /// Convert.ToInt64 turns whatever numeric type the scalar has into a long, which is why the
        /// expected counts are written 2L, 1L or 0L.
        /// </summary>
        static long Count(string sql, params object[] values) => Convert.ToInt64(Db.Scalar(sql, values));

        // Open pick-ups of the driver as USP_Mobile_Get_Counts_For_Allassingments counts them.
        long MyPickups(int driver) => Count("CALL USP_Mobile_Get_Counts_For_Allassingments(@p0, @p1)", company, driver);

        [Fact]
        public void AssignDriverGivesThePartiesToTheDriverWithoutTextingWithoutAPackage()
        {
            int a = Party("a"), b = Party("b");
            // A party of a second company, which must still have driver -1 afterwards, shows that
            // the assignment stays inside the company.
            int other = Db.NewParty(Db.NewCompany(out _), "x", from, to);
            // Stores a notification template of type 15 for the company, so the zero TX_Message
            // count below holds even with a template present and notify set to true.
            Db.Execute("INSERT INTO Notification (CompanyId_Fk, TypeId, Message) VALUES (@p0, 15, 'New party ::p::')", company);

            var result = Assign(dan.ToString(), true, Item(a), Item(b));

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal("Successfully assigned", result.Description);
            Assert.Equal(dan, Get("DriverId_Fk", a));
            Assert.Equal(dan, Get("DriverId_Fk", b));
            Assert.Equal(-1, Get("DriverId_Fk", other));
            Assert.Equal(2L, MyPickups(dan));
            // One 'Driver Assigned' history row per party, so two rows for a and b.
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM PartyHistory WHERE CompanyId_Fk = @p0 AND Message LIKE 'Driver Assigned%'", company));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM TX_Message WHERE companyId = @p0", company));
        }

        [Fact]
        public void AssignDriverAsksBeforeOverridingRefusesPickedUpPartiesAndUnassigns()
        {
            int eve = Db.NewUser(company, "eve", "x");
            // held is active with eve as its driver, picked has status 5 with eve, and free has no
            // driver.
            int held = Party("held", driver: eve), picked = Party("picked", 5, eve), free = Party("free");

            // The order of calls matters. The two refused calls must leave held and picked with
            // eve, so that the unassign afterwards writes exactly one 'Driver Un-Assigned' row for
            // held.
            var overriding = Assign(dan.ToString(), false, Item(held, eve));
            var pickedUp = Assign(dan.ToString(), false, Item(picked, eve, 5));
            var anyAvailable = Assign("-2", false, Item(picked, eve, 5));
            var unassigned = Assign("-1", false, Item(held, eve));
            var toAnyone = Assign("-2", true, Item(free));

            // 111 when the party already has another driver, 119 when that party has status 5 and
            // dan is named, and 120 for the same party with "-2". None of these moves picked away
            // from eve.
            Assert.Equal("111", overriding.ResposeCode);
            Assert.Equal("119", pickedUp.ResposeCode);
            Assert.Equal("120", anyAvailable.ResposeCode);
            Assert.Equal(eve, Get("DriverId_Fk", picked));
            Assert.Equal("1", unassigned.ResposeCode);
            Assert.Equal(-1, Get("DriverId_Fk", held));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM PartyHistory WHERE PartyId_Fk = @p0 AND Message LIKE 'Driver Un-Assigned%'", held));
            Assert.Equal("1", toAnyone.ResposeCode);
            Assert.Equal(-2, Get("DriverId_Fk", free));
        }

        [Fact]
        public void ChangeAssignedDriverTakesThePartyOverAndPicksItUp()
        {
            int eve = Db.NewUser(company, "eve", "x");
            int a = Party("a", driver: eve);

            // Dan takes eve's party with the "pickup" command. This stores dan as driver, status 5
            // and a PickedupTime, and leaves two DriverHistory rows for dan and this party.
            var result = service.ChangeAssignedDriver(Items(Item(a, eve)), C, "Android", key, "disp", dan.ToString(), "", "pickup", "-80.1", "25.7");

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(dan, Get("DriverId_Fk", a));
            Assert.Equal(5, Get("Status", a));
            Assert.NotNull(Get("PickedupTime", a));
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM DriverHistory WHERE UserId_Fk = @p0 AND PartyId_Fk = @p1", dan, a));

            // With "wrong-key" the call returns 103 and the party keeps status 5, so the dropoff
            // is never applied.
            var refused = service.ChangeAssignedDriver(Items(Item(a, dan, 5)), C, "Android", "wrong-key", "disp", dan.ToString(), "", "dropoff", "0", "0");

            Assert.Equal("103", refused.ResposeCode);
            Assert.Equal(5, Get("Status", a));
        }

        [Fact]
        public void KeepAssignedDriverDropsOffUnderEachPartysOwnDriver()
        {
            int eve = Db.NewUser(company, "eve", "x");
            int a = Party("a", 5, eve), b = Party("b", 5, eve);

            // dan is the acting user, yet both parties keep eve as their driver while "dropoff"
            // moves them to status 6 and stamps DroppedOffTime.
            var result = service.KeepAssignedDriver(Items(Item(a, eve, 5), Item(b, eve, 5)), C, "Android", key, "disp", dan.ToString(), "", "dropoff", "0", "0");

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(eve, Get("DriverId_Fk", a));
            Assert.Equal(6, Get("Status", a));
            Assert.Equal(6, Get("Status", b));
            Assert.NotNull(Get("DroppedOffTime", b));

            int free = Party("free"), held = Party("held", driver: eve);
            // A party without a driver goes to the acting user dan, while one that has a driver
            // keeps eve and still gets the pickup status 5.
            var mixed = service.KeepAssignedDriver(Items(Item(free), Item(held, eve)), C, "Android", key, "disp", dan.ToString(), "", "pickup", "0", "0");

            Assert.Equal("1", mixed.ResposeCode);
            Assert.Equal(dan, Get("DriverId_Fk", free));
            Assert.Equal(eve, Get("DriverId_Fk", held));
            Assert.Equal(5, Get("Status", held));
        }

        [Fact]
        public void ChangeDrivertoInTransitMovesEveryPartyToTheDriverInTransit()
        {
            int eve = Db.NewUser(company, "eve", "x");
            int a = Party("a", driver: eve), b = Party("b");

            // Both parties end with dan whether they had a driver or not. a is marked InTransit,
            // and b takes the status "5" given as the last argument.
            var result = service.ChangeDrivertoInTransit(Items(Item(a, eve), Item(b)), "Android", key, C, dan.ToString(), "0", "0", "disp", "5");

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(dan, Get("DriverId_Fk", a));
            Assert.Equal(dan, Get("DriverId_Fk", b));
            Assert.Equal(true, Get("InTransit", a));
            Assert.Equal(5, Get("Status", b));
        }

        [Fact]
        public void KeepDrivertoInTransitAssignsOnlyThePartiesWithoutADriver()
        {
            int eve = Db.NewUser(company, "eve", "x");
            int a = Party("a", driver: eve), b = Party("b");

            // Unlike the Change variant, a keeps eve and only b, which had no driver, goes to dan.
            // a is still marked InTransit.
            var result = service.KeepDrivertoInTransit(Items(Item(a, eve), Item(b)), "Android", key, C, dan.ToString(), "0", "0", "disp", "5");

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(eve, Get("DriverId_Fk", a));
            Assert.Equal(dan, Get("DriverId_Fk", b));
            Assert.Equal(true, Get("InTransit", a));
            Assert.Equal(5, Get("Status", b));
        }

        [Fact]
        public void ChangeOtherDriverStatusGivesThePartiesToAnOtherDriverByName()
        {
            int a = Party("a"), b = Party("b");

            // The pickup call runs after the assign call. b, touched only by "Otherassign", keeps
            // status 7 and stores driver -3 with "City Cabs" in OtherDriverName, while a takes
            // status 5 from "Otherpickup".
            var result = service.ChangeOtherDriverStatus(Items(Item(a), Item(b)), "Android", C, "-3", "City Cabs", "Otherassign", "0", "0", "disp", "7", key);
            var pickup = service.ChangeOtherDriverStatus(Items(Item(a, -3)), "Android", C, "-3", "City Cabs", "Otherpickup", "0", "0", "disp", "5", key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal("1", pickup.ResposeCode);
            Assert.Equal(-3, Get("DriverId_Fk", b));
            Assert.Equal("City Cabs", Get("OtherDriverName", b));
            Assert.Equal(5, Get("Status", a));
            Assert.Equal(7, Get("Status", b));
        }

        [Fact]
        public void ChangeOtherAssignedDriverPutsThePartiesInTransitWithTheOtherDriver()
        {
            int a = Party("a", driver: dan);

            // "Otherintransit" stores status 74, driver -3 and InTransit, and keeps the name in
            // OtherDriverDescription rather than OtherDriverName.
            var result = service.ChangeOtherAssignedDriver(Items(Item(a, dan)), C, "Android", key, "disp", "-3", "City Cabs", "Otherintransit");

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(74, Get("Status", a));
            Assert.Equal(-3, Get("DriverId_Fk", a));
            Assert.Equal(true, Get("InTransit", a));
            Assert.Equal("City Cabs", Get("OtherDriverDescription", a));
        }

        [Fact]
        public void KeepOtherAssignedDriverDropsOffWithTheOtherDriver()
        {
            int a = Party("a", driver: dan);

            // "Otherdropoff" takes the party from dan, so besides status 6, driver -3 and
            // OtherDriverName it writes one 'Driver Un-Assigned' history row.
            var result = service.KeepOtherAssignedDriver(Items(Item(a, dan)), C, "Android", key, "disp", "-3", "City Cabs", "Otherdropoff");

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(6, Get("Status", a));
            Assert.Equal(-3, Get("DriverId_Fk", a));
            Assert.Equal("City Cabs", Get("OtherDriverName", a));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM PartyHistory WHERE PartyId_Fk = @p0 AND Message LIKE 'Driver Un-Assigned%'", a));
        }

        [Fact]
        public void ChangeGmapPutsThePartiesOnTheMapAndCountsThemForTheDriver()
        {
            int a = Party("a", driver: dan), b = Party("b", driver: dan);

            var result = Gmap(key, Item(a, dan), Item(b, dan));

            Assert.Equal("1", result.ResposeCode);
            // Counts read as parties(number). 2(4) matches two parties of two adults and no
            // children each, the NewParty defaults, and dan's own pick-ups show 0(0) once both are
            // on the map with status 24.
            Assert.Equal("0(0)", result.PickupAndDropoffCounts.Single().MyPickUp);
            Assert.Equal("2(4)", result.PickupAndDropoffCounts.Single().Gmap);
            Assert.Equal(24, Get("Status", a));
            Assert.NotNull(Get("GmapTime", b));
        }

        [Fact]
        public void ChangeGmapRefusesFinishedPartiesAndAWrongKey()
        {
            int a = Party("a", driver: dan), done = Party("done", 6, dan), gone = Party("gone", 8, dan);

            // A status-6 party gives 113 and a status-8 party gives the cancelled description. A
            // key the company lacks gives 103 and leaves a at status 7.
            var completed = Gmap(key, Item(done, dan, 6));
            var cancelled = Gmap(key, Item(gone, dan, 8));
            var wrongKey = Gmap("no-such-key", Item(a, dan));

            Assert.Equal("113", completed.ResposeCode);
            Assert.Equal("Some of the parties have already cancelled", cancelled.Description);
            Assert.Equal("103", wrongKey.ResposeCode);
            Assert.Equal(7, Get("Status", a));
        }

        [Fact]
        public void ConverttoGmapPendingConvertsAssignedPartiesAndWritesHistory()
        {
            int a = Party("a", driver: dan), b = Party("b", driver: dan);

            // The ids go in as one comma-separated string ending in a comma. Each of the two
            // parties gets status 24, a GmapTime and one 'AddToParty' history row mentioning
            // G-Map.
            var result = service.ConverttoGmapPending(a + "," + b + ",", 24, "disp", "Gmap", false, "Android", key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(24, Get("Status", a));
            Assert.NotNull(Get("GmapTime", b));
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM PartyHistory WHERE Options = 'AddToParty' AND Message LIKE '%G-Map%' AND CompanyId_Fk = @p0", company));
        }

        [Fact]
        public void ConverttoGmapPendingChecksEachParty()
        {
            // Type 12 parties are the ones "WillCall" accepts, while type 11 is refused. free has
            // no driver and done has status 6.
            int free = Party("free"), done = Party("done", 6, dan), reservation = Party("r", type: 12), dispatch = Party("d");

            var unassigned = service.ConverttoGmapPending(free + ",", 24, "disp", "Gmap", false, "Android", key);
            var completed = service.ConverttoGmapPending(done + ",", 24, "disp", "Gmap", false, "Android", key);
            var willCall = service.ConverttoGmapPending(reservation + ",", 4, "disp", "WillCall", false, "Android", key);
            var notWillCall = service.ConverttoGmapPending(dispatch + ",", 4, "disp", "WillCall", false, "Android", key);

            Assert.Equal("Please check some of the party is not assigned driver", unassigned.Description);
            Assert.Equal("101", completed.ResposeCode);
            Assert.Equal("1", willCall.ResposeCode);
            Assert.Equal(4, Get("Status", reservation));
            // The expected text ends with a space, and it must match exactly.
            Assert.Equal("Dispatch parties Cannot Convert to Willcall ", notWillCall.Description);
            // Refused parties keep their status 7, so a refusal changes nothing.
            Assert.Equal(7, Get("Status", free));
            Assert.Equal(7, Get("Status", dispatch));
        }

        [Fact]
        public void ActiveConversionsMakesReservationsAndDispatchPartiesWithTheirDriverUnderTheRightKey()
        {
            int a = Party("a"), b = Party("b"), c = Party("c", type: 12), d = Party("d");

            // Each entry carries its own company key. a and b become type 12 with status 59, and
            // their date "12/20/2030" and time "10:30 PM" combine into 22:30 on that day. c
            // becomes type 11 with wait 25 and driver dan. d names "no-such-key" and stays type
            // 11, yet the whole call still answers "1".
            var result = service.ActiveConversions(new List<ConvertionInputs>
            {
                new ConvertionInputs { PartyIds = a + "," + b, CompanyId = company, CompanyKey = key, commandType = "Reservation", PartyTypeId = "12", Status = "59", BookingDate = "12/20/2030", Time = "10:30 PM", QuotedWait = "", ModifiedBy = "disp" },
                new ConvertionInputs { PartyIds = c.ToString(), CompanyId = company, CompanyKey = key, commandType = "Dispatch", PartyTypeId = "11", Status = "7", QuotedWait = "25", DriverId = dan.ToString(), BookingDate = "", ModifiedBy = "disp" },
                new ConvertionInputs { PartyIds = d.ToString(), CompanyId = company, CompanyKey = "no-such-key", commandType = "Reservation", PartyTypeId = "12", Status = "7", BookingDate = "2030-12-20", Time = "09:15", QuotedWait = "", ModifiedBy = "disp" }
            }, "Android", key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(12, Get("PartyTypeId_Fk", b));
            Assert.Equal(59, Get("Status", a));
            Assert.Equal(new DateTime(2030, 12, 20, 22, 30, 0), Get("Booking_Date", b));
            Assert.Equal(11, Get("PartyTypeId_Fk", c));
            Assert.Equal(25, Get("QuotedWait", c));
            // c is dan's only open pick-up after the conversion, so the count is 1.
            Assert.Equal(1L, MyPickups(dan));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM PartyHistory WHERE PartyId_Fk = @p0 AND Message LIKE '%into Pending%'", a));
            Assert.Equal(11, Get("PartyTypeId_Fk", d));
        }

        [Fact]
        public void AllowActiveConversionsFollowsTheConversionRules()
        {
            int active = Party("a"), pending = Party("p", 59), reservation = Party("r", type: 12), picked = Party("k", 5, dan);

            // A type 12 party may become Dispatch, and a type 11 one gets 101. A reservation sent
            // with a status-59 party gives "2".
            Assert.Equal("1", service.AllowActiveConversions(reservation + ",", "Dispatch", "Android", key).ResposeCode);
            Assert.Equal("101", service.AllowActiveConversions(active + ",", "Dispatch", "Android", key).ResposeCode);
            Assert.Equal("2", service.AllowActiveConversions(reservation + "," + pending + ",", "Dispatch", "Android", key).ResposeCode);
            Assert.Equal("1", service.AllowActiveConversions(active + ",", "Reservation", "Android", key).ResposeCode);
            // Reservation is allowed for an active party, but 101 comes back once a party with
            // status 5 is in the list.
            Assert.Equal("101", service.AllowActiveConversions(active + "," + picked + ",", "Reservation", "Android", key).ResposeCode);
            // An id with no party gives this description, which ends with a space.
            Assert.Equal("Authorization failed ", service.AllowActiveConversions("99999999,", "Dispatch", "Android", key).Description);
        }
    }
}
