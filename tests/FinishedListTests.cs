/*
 * Lists finished, riding, cancelled and will-call parties through the assignment service for a
 * seeded company and checks which party codes each list returns. Seed builds the company with two
 * drivers, grants "me" every visibility rule through Rules, and stores ten type 12 parties spread
 * over Day and the days around it. Codes flattens the location groups and sorts the codes, so each
 * assertion compares sorted arrays. Each test reseeds its own company, so no test sees another
 * test's parties.
 */
using System;
using System.Linq;
using DalsaNo.Services.AllAssignments;
using ShuttleQEntities;
using Xunit;

namespace Tests
{
    public class FinishedListTests
    {
        readonly IAllAssignments service = new AllAssignments();
        /// <summary>
        /// At 9:00, Day.AddHours(5) still falls on March 14 while AddDays(-1) gives March 13, which
        /// is what the date filters below separate.
        /// </summary>
        static readonly DateTime Day = new DateTime(2030, 3, 14, 9, 0, 0);
        /// <summary>
        /// The same day as Day, written month first.
        /// </summary>
        const string D = "03/14/2030";

        /// <summary>
        /// A company whose driver "me" may see all parties, with parties of each state on Day and
        /// on the days around it.
        /// </summary>
        static int Seed(out string key, out int me, out int other)
        {
            int company = Db.NewCompany(out key);
            me = Db.NewUser(company, "me", "pw");
            other = Db.NewUser(company, "other", "pw");
            Rules(me, true, true, true);
            int from = Db.NewPlace(company, "Airport"), to = Db.NewPlace(company, "Hotel");
            var parties = new[] { ("done", 6, me, Day), ("done-other", 6, other, Day.AddHours(5)), ("done-later", 6, me, Day.AddDays(2)),
                ("riding", 5, me, Day), ("riding-before", 5, -1, Day.AddDays(-1)), ("cancelled", 8, -1, Day), ("cancelled-other", 8, other, Day.AddDays(1)),
                ("active", 7, me, Day), ("willcall", 4, -1, Day), ("willcall-other", 4, other, Day.AddDays(3)) };
            foreach (var (code, status, driver, booking) in parties)
                Db.NewParty(company, code, from, to, status, driver, 12, booking);
            return company;
        }

        static void Rules(int user, bool own, bool unassigned, bool others)
        {
            // The three flags go to rules 42, 43 and 44 in the order own, unassigned, others. The
            // outcomes in UserRulesDecideWhoseFinishedPartiesShow follow that order.
            Db.Execute("INSERT INTO UserRuleAccess (UserId_Fk, RuleId_Fk, Access) VALUES (@p0, 42, @p1), (@p0, 43, @p2), (@p0, 44, @p3)", user, own, unassigned, others);
        }

        static string[] Codes(PartyAddress data) => data.LocFromTo.SelectMany(g => g.PartiesList).Select(p => p.Code).OrderBy(c => c).ToArray();

        static string[] Codes(FinalData data) => data.LocFromTo.SelectMany(g => g.PartiesList).Select(p => p.Code).OrderBy(c => c).ToArray();

        [Fact]
        public void CompletedPartiesOfTheDay()
        {
            int company = Seed(out string key, out int me, out _);

            // me may see others' parties, so done-other (14:00, driven by other) shows next to
            // done. done-later, two days on, does not. 2(4) matches two parties of two adults
            // each.
            var result = service.MyCompletedParties(company, me.ToString(), D, "Android", "bydriver", key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(new[] { "done", "done-other" }, Codes(result.data));
            Assert.Equal("2(4)", result.data.PartyAllcounts);
        }

        [Fact]
        public void CompletedPartiesBetweenDates()
        {
            int company = Seed(out string key, out int me, out _);

            // done-later is booked at 09:00 on March 16 and still shows, so the end date covers
            // that whole day.
            var result = service.MyCompletedPartiesBetweenDates(company, me.ToString(), D, "03/16/2030", "Android", "bytime", key);

            Assert.Equal(new[] { "done", "done-later", "done-other" }, Codes(result.data));
        }

        [Fact]
        public void CancelledPartiesBetweenDates()
        {
            int company = Seed(out string key, out int me, out _);

            // These dates are written year first. cancelled (Day) and cancelled-other (Day plus
            // one) fall inside the range.
            var result = service.MyCancelledPartiesBetweenDates(company, me.ToString(), "2030-03-13", "2030-03-15", "Android", "", key);

            Assert.Equal(new[] { "cancelled", "cancelled-other" }, Codes(result.data));
        }

        [Fact]
        public void PickUpsBetweenDates()
        {
            int company = Seed(out string key, out int me, out _);

            // riding-before has no driver and is booked the day before, and it shows because me
            // may see unassigned parties.
            var result = service.GetAllPickUpsBetweenDates(company, me.ToString(), "03/13/2030", D, "Android", "bydriver", key);

            Assert.Equal(new[] { "riding", "riding-before" }, Codes(result.data));
        }

        [Fact]
        public void CompletedPartiesByTime()
        {
            int company = Seed(out string key, out int me, out _);

            var result = service.MyCompletedPartiesByTimeOne(company, me.ToString(), D, "Android", "", key);

            Assert.Equal(new[] { "done", "done-other" }, Codes(result.data));
            Assert.Equal("2(4)", result.data.PartyAllcounts);
        }

        [Fact]
        public void CancelledPartiesByTime()
        {
            int company = Seed(out string key, out int me, out _);

            var result = service.MyCancelledPartiesByTimeOne(company, me.ToString(), D, "Android", "", key);

            Assert.Equal(new[] { "cancelled" }, Codes(result.data));
        }

        [Fact]
        public void CancelledPartiesOfTheDay()
        {
            int company = Seed(out string key, out int me, out _);

            var result = service.CancelledParties(company, me.ToString(), D, "Android", "bytime", key);

            Assert.Equal(new[] { "cancelled" }, Codes(result.data));
        }

        [Fact]
        public void WillCallParties()
        {
            int company = Seed(out string key, out int me, out _);

            // No date is given, so willcall-other three days later shows too. Every listed party
            // carries PaymentOption 999.
            var result = service.GetAllWillCallParties(company, me.ToString(), "Android", "bylocation", key);

            Assert.Equal(new[] { "willcall", "willcall-other" }, Codes(result.data));
            Assert.All(result.data.LocFromTo.SelectMany(g => g.PartiesList), p => Assert.Equal(999, p.PaymentOption));
        }

        [Fact]
        public void UserRulesDecideWhoseFinishedPartiesShow()
        {
            int company = Seed(out string key, out _, out int other);
            int watcher = Db.NewUser(company, "watcher", "pw"), dispatcher = Db.NewUser(company, "dispatcher", "pw");
            // other sees only its own party, watcher only others' parties, and dispatcher only
            // parties without a driver. With March 14 to 15 this gives cancelled-other,
            // cancelled-other and cancelled, and the dispatcher's will-calls hold only the one
            // without a driver.
            Rules(other, true, false, false);
            Rules(watcher, false, false, true);
            Rules(dispatcher, false, true, false);
            var seen = new[] { other, watcher, dispatcher }.Select(user =>
                Codes(service.MyCancelledPartiesBetweenDates(company, user.ToString(), D, "03/15/2030", "Android", "bydriver", key).data)).ToArray();
            var willCalls = service.GetAllWillCallParties(company, dispatcher.ToString(), "Android", "", key);

            Assert.Equal(new[] { "cancelled-other" }, seen[0]);
            Assert.Equal(new[] { "cancelled-other" }, seen[1]);
            Assert.Equal(new[] { "cancelled" }, seen[2]);
            Assert.Equal(new[] { "willcall" }, Codes(willCalls.data));
        }

        [Fact]
        public void WrongKeyUnreadableDateOrEmptyDayGetNoParties()
        {
            int company = Seed(out string key, out int me, out _);
            int second = Db.NewCompany(out string secondKey);
            int pier = Db.NewPlace(second, "Pier");
            Db.NewParty(second, "second-willcall", pier, pier, 4);

            var wrongKey = service.MyCompletedParties(company, me.ToString(), D, "Android", "", secondKey);
            // Read month first, "14/03/2030" has month 14 and is refused with 104. The wrong key
            // gives 103 with no data.
            var badDate = service.CancelledParties(company, me.ToString(), "14/03/2030", "Android", "", key);
            var emptyDay = service.MyCompletedPartiesBetweenDates(company, me.ToString(), "03/20/2030", "03/21/2030", "Android", "", key);
            var secondCompany = service.GetAllWillCallParties(second, me.ToString(), "Android", "", secondKey);

            Assert.Equal(new[] { "103", "104" }, new[] { wrongKey.ResposeCode, badDate.ResposeCode });
            Assert.Null(wrongKey.data);
            // A range with no parties gives 117 but still returns data, with counts 0(0).
            Assert.Equal("117", emptyDay.ResposeCode);
            Assert.Equal("0(0)", emptyDay.data.PartyAllcounts);
            // Only the second company's party is listed, not the first company's will-calls, even
            // though me belongs to the first company.
            Assert.Equal(new[] { "second-willcall" }, Codes(secondCompany.data));
        }
    }
}
