/*
 * Checks the driver-facing pickup and drop-off lists against the shared Fleet company defined in
 * tests/PartyListTests.cs. Some calls return one user's parties and others return the whole
 * board's parties, grouped under headers. Results are compared as sorted id arrays, so group order
 * matters only where a test reads times or labels. Counts written as "n(m)" give parties, then
 * passengers; Ann's open parties carry 2, 3 + 1 and 4 passengers, which gives "3(10)".
 */
using System.Linq;
using DalsaNo.Services.AllAssignments;
using Xunit;

namespace Tests
{
    public class DriverListTests
    {
        readonly IAllAssignments service = new AllAssignments();

        [Fact]
        public void GetMyPickUpsListsOnlyTheDriversOpenParties()
        {
            var f = new Fleet();

            // With "bydriver", all of Ann's parties fall under one group labelled with her name.
            var result = service.GetMyPickUps(f.Company.ToString(), f.Ann.ToString(), "Android", "bydriver", f.Key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal("ann Tester", result.data.LocFromTo.Single().LocFromTo);
            // AnnPicked, GmapOld and Done are left out. Tomorrow is included although it is not
            // today.
            Assert.Equal(Fleet.Ids(f.AnnOpen, f.GmapNew, f.Tomorrow), Fleet.Ids(result.data));
            Assert.Equal("3(10)", result.data.PartyAllcounts);
            // MyDropOff counts AnnPicked alone: 1 party with 2 + 2 = 4 passengers.
            Assert.Equal("1(4)", result.data.PickupAndDropoffCounts.Single().MyDropOff);
        }

        [Fact]
        public void GetMyPickUpsByTimeOneGroupsTheDriversPartiesByTime()
        {
            var f = new Fleet();

            var result = service.GetMyPickUpsByTimeOne(f.Company.ToString(), f.Bob.ToString(), "Android", "", f.Key);

            Assert.Equal(new[] { f.BobOpen }, Fleet.Ids(result.data));
            Assert.Equal("11:00 AM", result.data.LocFromTo.Single().ReservedTime);
        }

        [Fact]
        public void GetAllPickupsListsEveryPartyOnBoard()
        {
            var f = new Fleet();
            int inn = Db.NewPlace(f.Company, "Inn");
            // O1 uses a state and a driver id that no Fleet party has, yet it is listed with the
            // on-board parties.
            int other = Db.NewParty(f.Company, "O1", inn, inn, 74, -3);

            var result = service.GetAllPickups(f.Company.ToString(), f.Dispatcher.ToString(), "Android", "bytime", f.Key);
            var failed = service.GetAllPickups(f.Company.ToString(), "not-a-number", "Android", "bytime", f.Key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(Fleet.Ids(f.AnnPicked, f.BobPicked, other), Fleet.Ids(result.data));
            // A non-numeric user id leaves ResposeCode null rather than setting an error code.
            Assert.Null(failed.ResposeCode);
        }

        [Fact]
        public void GetAllPickupsByTimeOneGroupsThemByTime()
        {
            var f = new Fleet();

            var result = service.GetAllPickupsByTimeOne(f.Company.ToString(), f.Dispatcher.ToString(), "Android", "", f.Key);

            // The groups come earliest first. "2(5)" is AnnPicked's 4 passengers plus BobPicked's
            // 1.
            Assert.Equal(new[] { "8:00 AM", "8:30 AM" }, result.data.LocFromTo.Select(l => l.ReservedTime).ToArray());
            Assert.Equal(Fleet.Ids(f.AnnPicked, f.BobPicked), Fleet.Ids(result.data));
            Assert.Equal("2(5)", result.data.PartyAllcounts);
        }

        [Fact]
        public void GetMyDropOffsListsOnlyTheDriversPartiesOnBoard()
        {
            var f = new Fleet();

            var result = service.GetMyDropOffs(f.Company.ToString(), f.Ann.ToString(), "Android", "route", f.Key);

            Assert.Equal(new[] { f.AnnPicked }, Fleet.Ids(result.data));
            Assert.Equal("Airport - Hotel", result.data.LocFromTo.Single().LocFromTo);
        }

        [Fact]
        public void GetMyDropOffsByTimeOneListsTheDriversPartiesOnBoard()
        {
            var f = new Fleet();

            var result = service.GetMyDropOffsByTimeOne(f.Company.ToString(), f.Bob.ToString(), "Android", "", f.Key);

            Assert.Equal(new[] { f.BobPicked }, Fleet.Ids(result.data));
            Assert.Equal("1(1)", result.data.PartyAllcounts);
        }

        [Fact]
        public void ADriverWithoutPartiesOrAWrongKeyGetsNone()
        {
            var f = new Fleet();
            int carl = Db.NewUser(f.Company, "carl", "x");

            var noParties = service.GetMyDropOffs(f.Company.ToString(), carl.ToString(), "Android", "bydriver", f.Key);
            var wrongKey = service.GetMyPickUps(f.Company.ToString(), f.Ann.ToString(), "Android", "bydriver", "no-such-key");

            // Carl has no rules and no parties, so his list is empty and gives 117.
            Assert.Equal("117", noParties.ResposeCode);
            // For these calls a wrong key also gives 117, not 103, and data still comes back with
            // empty counts.
            Assert.Equal("117", wrongKey.ResposeCode);
            Assert.Null(wrongKey.data.LocFromTo);
            Assert.Equal("0(0)", wrongKey.data.PartyAllcounts);
        }
    }
}
