/*
 * Fleet seeds one company with a dispatcher, two drivers and ten parties spread over states,
 * drivers, times and two days. PartyListTests runs the dispatcher-facing list calls against it.
 * Each user's rule access rows decide whether their own, unassigned or other drivers' parties
 * show, so each user sees a different slice of the same parties. Each test builds a fresh Fleet,
 * calls one list method with the company key, and compares sorted party ids and sometimes the
 * group headers. Fleet's Ids overloads flatten the grouped results so that these comparisons
 * ignore group order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DalsaNo.Services.AllAssignments;
using ShuttleQEntities;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A company with a dispatcher who sees every party, driver ann who sees her own and driver
    /// bob who sees his own and the unassigned ones, and parties in each state.
    /// </summary>
    class Fleet
    {
        /// <summary>
        /// The open lists show Unassigned, AnnOpen, BobOpen, GmapNew and Tomorrow. GmapOld, Done,
        /// the two Picked parties and WillCall stay out of them, as the tests show.
        /// </summary>
        public readonly int Company, Dispatcher, Ann, Bob, Unassigned, AnnOpen, BobOpen, AnnPicked, BobPicked, GmapNew, GmapOld, Done, Tomorrow, WillCall;
        public readonly string Key;

        public Fleet()
        {
            Company = Db.NewCompany(out Key);
            Dispatcher = Db.NewUser(Company, "dina", "x", false);
            Ann = Db.NewUser(Company, "ann", "x");
            Bob = Db.NewUser(Company, "bob", "x");
            Rules(Dispatcher, 1, 1, 1);
            Rules(Ann, 1, 0, 0);
            Rules(Bob, 1, 1, 0);
            int hotel = Db.NewPlace(Company, "Hotel"), airport = Db.NewPlace(Company, "Airport");
            // These times use the machine's local date, unlike the New York date in
            // CountsAndLookupsTests.
            DateTime today = DateTime.Today, tomorrow = today.AddDays(1);
            Unassigned = Db.NewParty(Company, "U1", hotel, airport, 7, -1, 11, today.AddHours(9), 2);
            // The last two arguments add up to the passenger count, 3 + 1 = 4 here.
            AnnOpen = Db.NewParty(Company, "A1", hotel, airport, 7, Ann, 11, today.AddHours(10), 3, 1);
            BobOpen = Db.NewParty(Company, "B1", airport, hotel, 7, Bob, 12, today.AddHours(11), 1);
            AnnPicked = Db.NewParty(Company, "A2", airport, hotel, 5, Ann, 11, today.AddHours(8), 2, 2);
            BobPicked = Db.NewParty(Company, "B2", hotel, airport, 5, Bob, 11, today.AddHours(8.5), 1);
            GmapNew = Db.NewParty(Company, "A3", hotel, airport, 24, Ann, 11, today.AddHours(7), 2);
            GmapOld = Db.NewParty(Company, "A4", hotel, airport, 24, Ann, 11, today.AddHours(6), 2);
            Done = Db.NewParty(Company, "A5", hotel, airport, 6, Ann, 11, today.AddHours(5), 2);
            Tomorrow = Db.NewParty(Company, "A6", airport, hotel, 59, Ann, 12, tomorrow.AddHours(14), 4);
            WillCall = Db.NewParty(Company, "W1", airport, hotel, 4, -1, 12, tomorrow.AddHours(15), 2);
            // GmapTime decides whether a status 24 party still counts as open: 5 minutes ago keeps
            // GmapNew listed, and 2 hours ago drops GmapOld.
            Db.Execute("UPDATE Party SET GmapTime = NOW() - INTERVAL 5 MINUTE WHERE PartyId_Pk = @p0", GmapNew);
            Db.Execute("UPDATE Party SET GmapTime = NOW() - INTERVAL 2 HOUR WHERE PartyId_Pk = @p0", GmapOld);
        }

        /// <summary>
        /// The user's rules 42 (own), 43 (unassigned) and 44 (other drivers').
        /// </summary>
        public static void Rules(int user, int own, int unassigned, int others)
        {
            // Access 1 grants a rule and 0 denies it, and every call writes all three rows for the
            // user.
            Db.Execute("INSERT INTO UserRuleAccess (UserId_Fk, RuleId_Fk, Access) VALUES (@p0, 42, @p1), (@p0, 43, @p2), (@p0, 44, @p3)", user, own, unassigned, others);
        }

        public static string Day(DateTime day)
        {
            // Dates passed to the by-date calls use a two-digit month and day and a four-digit
            // year. The invariant culture keeps "/" as the separator on any machine.
            return day.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
        }

        public static int[] Ids(IEnumerable<Parties> parties)
        {
            // Sorting makes the comparison independent of how the service orders and groups its
            // results.
            return parties.Select(p => p.PartyId).OrderBy(i => i).ToArray();
        }

        public static int[] Ids(PartyAddress data)
        {
            // PartyAddress and FinalData both hold groups of parties, and these overloads flatten
            // them into a single sorted id list.
            return Ids(data.LocFromTo.SelectMany(l => l.PartiesList));
        }

        public static int[] Ids(FinalData data)
        {
            return Ids(data.LocFromTo.SelectMany(l => l.PartiesList));
        }

        public static int[] Ids(params int[] ids)
        {
            // Sorts the expected ids the same way as the actual ones.
            return ids.OrderBy(i => i).ToArray();
        }
    }

    public class PartyListTests
    {
        readonly IAllAssignments service = new AllAssignments();

        [Fact]
        public void AllAssignmentsListsTheOpenPartiesByDriver()
        {
            var f = new Fleet();

            // The dispatcher holds all three rules, so every open party shows.
            var result = service.AllAssignments(f.Company, f.Dispatcher.ToString(), "Android", "bydriver", f.Key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(Fleet.Ids(f.GmapNew, f.Unassigned, f.AnnOpen, f.BobOpen, f.Tomorrow), Fleet.Ids(result.data));
            Assert.Equal("5(13)", result.data.PartyAllcounts);
            // The headers are sorted ordinally before comparing. The "5(13)" total is 2 + 4 + 1 +
            // 4 + 2 passengers.
            Assert.Equal(new[] { "Unassigned 1(2)", "ann Tester 3(10)", "bob Tester 1(1)" }, result.data.LocFromTo.Select(l => l.LocFromToheader).OrderBy(h => h, StringComparer.Ordinal));
            // No party is assigned to the dispatcher, so her own pickup count is zero.
            Assert.Equal("0(0)", result.data.PickupAndDropoffCounts.Single().MyPickUp);
        }

        [Fact]
        public void AllAssignmentsByTimeListsTheTimesOfTheOpenParties()
        {
            var f = new Fleet();

            var result = service.AllAssignmentsByTime(f.Company, f.Dispatcher.ToString(), "Android", f.Key);

            Assert.Equal("1", result.ResposeCode);
            // The times are compared without sorting, so the service returns them in text order:
            // "10:00 AM" before "2:00 PM" before "7:00 AM".
            Assert.Equal(new[] { "10:00 AM 1(4)", "11:00 AM 1(1)", "2:00 PM 1(4)", "7:00 AM 1(2)", "9:00 AM 1(2)" }, result.data.DataByTIme.Select(t => t.ReservedTime).ToArray());
            Assert.Equal(Fleet.Ids(f.GmapNew, f.Unassigned, f.AnnOpen, f.BobOpen, f.Tomorrow), Fleet.Ids(result.data.DataByTIme.SelectMany(t => t.Parties).SelectMany(l => l.PartiesList)));
            Assert.Equal("5(13)", result.data.PartyAllcounts);
        }

        [Fact]
        public void GetAllAssignmentsByTimeOneGroupsByTimeAndRoute()
        {
            var f = new Fleet();

            var result = service.GetAllAssignmentsByTimeOne(f.Company, f.Dispatcher.ToString(), "Android", "", f.Key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(Fleet.Ids(f.GmapNew, f.Unassigned, f.AnnOpen, f.BobOpen, f.Tomorrow), Fleet.Ids(result.data));
            // Each time group is labelled by its route, here Hotel - Airport for Unassigned at
            // 9:00.
            var nine = result.data.LocFromTo.Single(l => l.ReservedTime == "9:00 AM");
            Assert.Equal("Hotel - Airport 1(2)", nine.LocFromToheader);
        }

        [Fact]
        public void AllAssignmentsByDateListsOneDayOfOneType()
        {
            var f = new Fleet();

            // This covers today's open parties only, so Tomorrow is left out.
            var all = service.AllAssignmentsByDate(f.Company.ToString(), f.Dispatcher.ToString(), Fleet.Day(DateTime.Today), "", "Android", f.Key);
            // The "Reservation" filter keeps only BobOpen, the day's one type 12 party.
            var reservations = service.AllAssignmentsByDate(f.Company.ToString(), f.Dispatcher.ToString(), Fleet.Day(DateTime.Today), "Reservation", "Android", f.Key);
            // An empty date gives 104.
            var noDate = service.AllAssignmentsByDate(f.Company.ToString(), f.Dispatcher.ToString(), "", "", "Android", f.Key);

            Assert.Equal(Fleet.Ids(f.GmapNew, f.Unassigned, f.AnnOpen, f.BobOpen), Fleet.Ids(all.data));
            Assert.Equal(new[] { f.BobOpen }, Fleet.Ids(reservations.data));
            Assert.Equal("104", noDate.ResposeCode);
        }

        [Fact]
        public void AllAssignmentsBetweenDateListsTheStatesTheFilterNames()
        {
            var f = new Fleet();
            string today = Fleet.Day(DateTime.Today), tomorrow = Fleet.Day(DateTime.Today.AddDays(1));

            // Over today and tomorrow, "PickUp, WillCall" selects the two picked-up parties and
            // WillCall. The space after the comma is accepted.
            var picked = service.AllAssignmentsBetweenDate(today, tomorrow, "FT", "", "", f.Company.ToString(), f.Dispatcher.ToString(), "", "Android", "PickUp, WillCall", f.Key);
            // A filter that holds SQL text rather than a state name still lists Tomorrow. The row
            // count at the end shows that all ten Fleet parties remain.
            var open = service.AllAssignmentsBetweenDate(tomorrow, tomorrow, "D", "", "", f.Company.ToString(), f.Dispatcher.ToString(), "", "Android", "1=1; DELETE FROM Party", f.Key);
            // A "|HH:mm" suffix narrows the range to a time of day. Unassigned at exactly 9:00 is
            // inside, so the end is inclusive, and GmapOld shows here although the open lists hide
            // it.
            var morning = service.AllAssignmentsBetweenDate(today + "|00:00", today + "|09:00", "T", "", "", f.Company.ToString(), f.Dispatcher.ToString(), "", "Android", "Active,Gmap", f.Key);
            // A start date after the end date gives 104.
            var backwards = service.AllAssignmentsBetweenDate(tomorrow, today, "FT", "", "", f.Company.ToString(), f.Dispatcher.ToString(), "", "Android", "", f.Key);

            Assert.Equal(Fleet.Ids(f.AnnPicked, f.BobPicked, f.WillCall), Fleet.Ids(picked.data));
            Assert.Equal(new[] { f.Tomorrow }, Fleet.Ids(open.data));
            // With "D", the header is the driver's name with Tomorrow's 4 passengers.
            Assert.Equal("ann Tester 1(4)", open.data.LocFromTo.Single().LocFromToheader);
            Assert.Equal(Fleet.Ids(f.GmapOld, f.GmapNew, f.Unassigned), Fleet.Ids(morning.data));
            Assert.Equal("104", backwards.ResposeCode);
            Assert.Equal(10L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM Party WHERE CompanyId_Fk = @p0", f.Company)));
        }

        [Fact]
        public void AllAssignmentsBetweenDateByTimeGroupsByTime()
        {
            var f = new Fleet();
            string today = Fleet.Day(DateTime.Today);

            var result = service.AllAssignmentsBetweenDateByTime(today, today, "T", "", "", f.Company.ToString(), f.Dispatcher.ToString(), "", "Android", "Active", f.Key);

            Assert.Equal("1", result.ResponseCode);
            // Unlike AllAssignmentsByTime, these time groups come in clock order.
            Assert.Equal(new[] { "9:00 AM 1(2)", "10:00 AM 1(4)", "11:00 AM 1(1)" }, result.data.PartyTime.Select(t => t.ReservedTime).ToArray());
            Assert.Equal(Fleet.Ids(f.Unassigned, f.AnnOpen, f.BobOpen), Fleet.Ids(result.data.PartyTime.SelectMany(t => t.Parties).SelectMany(l => l.PartiesList)));
        }

        [Fact]
        public void AllAssignmentsBetweenDateAndByTimeKeepTheUsersRulesWithAPlace()
        {
            var f = new Fleet();
            string today = Fleet.Day(DateTime.Today);

            // The place text "Hot" matches Hotel as the pickup place. BobOpen only drops off at
            // Hotel, so it is excluded even for the dispatcher.
            var byRoute = service.AllAssignmentsBetweenDate(today, today, "FT", "Hot", "", f.Company.ToString(), f.Bob.ToString(), "", "Android", "Active", f.Key);
            var byTime = service.AllAssignmentsBetweenDateByTime(today, today, "T", "Hot", "", f.Company.ToString(), f.Bob.ToString(), "", "Android", "Active", f.Key);
            var dispatcher = service.AllAssignmentsBetweenDate(today, today, "FT", "Hot", "", f.Company.ToString(), f.Dispatcher.ToString(), "", "Android", "Active", f.Key);

            // Bob lacks the rule for other drivers' parties, so AnnOpen is dropped for him while
            // the dispatcher sees it.
            Assert.Equal(new[] { f.Unassigned }, Fleet.Ids(byRoute.data));
            Assert.Equal(new[] { f.Unassigned }, Fleet.Ids(byTime.data.PartyTime.SelectMany(t => t.Parties).SelectMany(l => l.PartiesList)));
            Assert.Equal(Fleet.Ids(f.Unassigned, f.AnnOpen), Fleet.Ids(dispatcher.data));
        }

        [Fact]
        public void AllAssignmentsBetweenDateByTimeOneKeepsTheUsersRulesWithAPlace()
        {
            var f = new Fleet();
            string today = Fleet.Day(DateTime.Today);

            var result = service.AllAssignmentsBetweenDateByTimeOne(today, today, "Hot", "", f.Company.ToString(), f.Bob.ToString(), "", "Android", "", f.Key);

            // Bob sees only Unassigned, because BobOpen starts at Airport and AnnOpen belongs to
            // another driver.
            Assert.Equal(new[] { f.Unassigned }, Fleet.Ids(result.data));
            Assert.Equal("9:00 AM", result.data.LocFromTo.Single().ReservedTime);
        }

        [Fact]
        public void TheUsersRulesDecideWhichPartiesShow()
        {
            var f = new Fleet();
            // olga may see only other drivers' parties, and ned may see none.
            int others = Db.NewUser(f.Company, "olga", "x"), none = Db.NewUser(f.Company, "ned", "x");
            Fleet.Rules(others, 0, 0, 1);
            Fleet.Rules(none, 0, 0, 0);

            // Ann, with only her own rule, gets her three open parties.
            Assert.Equal(Fleet.Ids(f.GmapNew, f.AnnOpen, f.Tomorrow), Fleet.Ids(service.AllAssignments(f.Company, f.Ann.ToString(), "Android", "bytime", f.Key).data));
            // Bob sees the unassigned party as well as his own.
            Assert.Equal(Fleet.Ids(f.Unassigned, f.BobOpen), Fleet.Ids(service.AllAssignments(f.Company, f.Bob.ToString(), "Android", "", f.Key).data));
            // olga sees every assigned open party but not the unassigned one.
            Assert.Equal(Fleet.Ids(f.GmapNew, f.AnnOpen, f.BobOpen, f.Tomorrow), Fleet.Ids(service.AllAssignments(f.Company, others.ToString(), "Android", "bydriver", f.Key).data));
            var nothing = service.AllAssignments(f.Company, none.ToString(), "Android", "bydriver", f.Key);
            // With no rule granted the list is empty, which gives 117 and a null LocFromTo.
            Assert.Equal("117", nothing.ResposeCode);
            Assert.Null(nothing.data.LocFromTo);
        }

        [Fact]
        public void AWrongKeyIsRefusedAndAnotherCompanysPartiesNeverShow()
        {
            var f = new Fleet();
            int other = Db.NewCompany(out string otherKey);
            int place = Db.NewPlace(other, "Inn");
            int theirs = Db.NewParty(other, "X1", place, place);

            // The other company's key is valid, but for this company it is refused with 103 and
            // null data.
            var wrongKey = service.AllAssignments(f.Company, f.Dispatcher.ToString(), "Android", "bydriver", otherKey);
            var byDate = service.AllAssignmentsByDate(f.Company.ToString(), f.Dispatcher.ToString(), Fleet.Day(DateTime.Today), "", "Android", "no-such-key");
            // The other company's id and key list only X1, even though the user is the first
            // company's dispatcher.
            var own = service.AllAssignmentsByDate(other.ToString(), f.Dispatcher.ToString(), Fleet.Day(DateTime.Today), "", "Android", otherKey);

            Assert.Equal("103", wrongKey.ResposeCode);
            Assert.Null(wrongKey.data);
            Assert.Equal("103", byDate.ResposeCode);
            Assert.Equal(new[] { theirs }, Fleet.Ids(own.data));
        }
    }
}
