/*
 * Exercises the count, dashboard and lookup calls of the assignments service against a real
 * database. Each test seeds a fresh company through the Db helpers, so rows from one test never
 * enter another. A test then calls one service method with the company id, a user id, the platform
 * and the company's key, and checks the response code and payload. Code "1" is success, and the
 * other codes checked here mark refusals or empty results. Every passenger size below equals the
 * sum of the last two NewParty arguments, for example D1's 2 + 1 = Size 3.
 */
using System;
using System.Linq;
using DalsaNo.Services.AllAssignments;
using Xunit;

namespace Tests
{
    public class CountsAndLookupsTests
    {
        /// <summary>
        /// xUnit builds a new instance of the test class for each test, so every test gets its own
        /// service object.
        /// </summary>
        readonly IAllAssignments service = new AllAssignments();

        // Today where the test companies are (Db.NewCompany puts them in New York).
        static DateTime Today => TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "America/New_York").Date;

        [Fact]
        public void PartiesCountCountsTheCompanysPartiesOfItsDay()
        {
            int company = Db.NewCompany(out string key);
            int manager = Db.NewUser(company, "meg", "pw", driver: false);
            int a = Db.NewPlace(company, "Hotel"), b = Db.NewPlace(company, "Airport");
            // Setting both columns to 1 is what makes ShiftIn, ModStatus and IsMod all come back
            // true in the last assertion.
            Db.Execute("UPDATE Users SET ShiftIn = 1, mod_yn = 1 WHERE UserId_Pk = @p0", manager);
            // Rule 43 is denied, yet both rules come back in UserRuleslist in insertion order.
            Db.Insert("INSERT INTO UserRuleAccess (UserId_Fk, RuleId_Fk, Access) VALUES (@p0, 42, 1), (@p0, 43, 0)", manager);
            Db.NewParty(company, "C1", a, b, 7, manager, 11, Today.AddHours(9), 2, 1);
            Db.NewParty(company, "C2", a, b, 7, -1, 12, Today, 1);                 // a reservation already late
            Db.NewParty(company, "C3", a, b, 59, -1, 11, Today.AddHours(1), 3);
            Db.NewParty(company, "C4", a, b, 5, manager, 11, Today.AddHours(2), 2);
            Db.NewParty(company, "C5", a, b, 6, manager, 11, Today.AddHours(3), 2);
            Db.NewParty(company, "C6", a, b, 24, manager, 11, Today.AddHours(4), 1);
            Db.NewParty(company, "C7", a, b, 8, -1, 11, Today.AddHours(5), 4);     // cancelled
            Db.NewParty(company, "C8", a, b, 4, -1, 11, Today.AddHours(6), 4);     // will call
            Db.NewParty(company, "C9", a, b, 7, manager, 11, Today.AddDays(-1), 5); // yesterday, still open
            int other = Db.NewCompany(out _);
            Db.NewParty(other, "X1", a, b, 7, -1, 11, Today.AddHours(9), 6);

            // GetPartiesCount takes the ids as strings, while the dashboard call takes the company
            // id as an int.
            var result = service.GetPartiesCount(company.ToString(), manager.ToString(), "Android", key);

            Assert.Equal("1", result.ResposeCode);
            var counts = result.data;
            // C9 is from yesterday and still counts as assigned, so these two counts are not
            // limited to today. C4, C5, C6 and the cancelled and will-call parties count in
            // neither.
            Assert.Equal(("2", "2"), (counts.assigned, counts.unassigned));                 // C1, C9 / C2, C3
            // 12 = C1 3 + C2 1 + C3 3 + C4 2 + C5 2 + C6 1. C7 and C8 are booked for today but
            // fall outside the day totals.
            Assert.Equal(("6", "12"), (counts.totalParties, counts.totalPassengers));       // C1-C6
            // This drops C4 and C5, the status 5 and 6 parties, which leaves 3 + 1 + 3 + 1 = 8
            // passengers.
            Assert.Equal(("4", "8"), (counts.totalPartiesLeft, counts.totalPassengersLeft)); // C1, C2, C3, C6
            // Only C2, the type 12 party booked at midnight, is counted as overdue.
            Assert.Equal("1", counts.overdue);
            Assert.Equal(((bool?)true, (bool?)true, (bool?)true), (counts.ShiftIn, counts.ModStatus, counts.IsMod));
            Assert.Equal(new[] { 42, 43 }, counts.UserRuleslist.Select(r => r.RuleId));
        }

        [Fact]
        public void PartiesCountRefusesAWrongKeyOrAnotherCompanysUser()
        {
            int company = Db.NewCompany(out string key);
            int user = Db.NewUser(company, "meg", "pw");
            int other = Db.NewCompany(out string otherKey);
            int stranger = Db.NewUser(other, "zed", "pw");

            // A real key that belongs to another company is refused with 103.
            Assert.Equal("103", service.GetPartiesCount(company.ToString(), user.ToString(), "Android", otherKey).ResposeCode);
            // The right key with a user of another company gives 104 and no data.
            var wrongUser = service.GetPartiesCount(company.ToString(), stranger.ToString(), "Android", key);
            Assert.Equal("104", wrongUser.ResposeCode);
            Assert.Null(wrongUser.data);
        }

        [Fact]
        public void DashboardListsTheOpenPartiesEarliestFirst()
        {
            int company = Db.NewCompany(out string key);
            int driver = Db.NewUser(company, "dan", "pw");
            int a = Db.NewPlace(company, "Hotel"), b = Db.NewPlace(company, "Airport");
            // The dashboard's Name field is checked against this option's name, which reaches D1
            // through the PaymentOption column set below.
            Db.Insert("INSERT INTO PaymentOption (Id, CompanyId_Fk, Name) VALUES (56, @p0, 'Credit Card')", company);
            // D2 is created first but booked later, so the expected order checks sorting by time
            // and not by insertion.
            int late = Db.NewParty(company, "D2", a, b, 5, driver, 11, Today.AddHours(10));
            int early = Db.NewParty(company, "D1", a, b, 7, -1, 12, Today.AddHours(8), 2, 1);
            Db.Execute("UPDATE Party SET PaymentOption = 56, VIP = 1, TotalCharge = 45.5 WHERE PartyId_Pk = @p0", early);

            var result = service.AllAssignmentsDashboard(company, driver.ToString(), "Android", key);

            Assert.Equal("1", result.ResposeCode);
            var list = result.data.PartiesList;
            Assert.Equal(new[] { early, late }, list.Select(p => p.PartyId_Pk));
            Assert.Equal(("Credit Card", (bool?)true, (double?)45.5, (int?)3), (list[0].Name, list[0].VIP, list[0].TotalCharge, list[0].Size));
            // A driver id of -1 shows as "Unassigned". An assigned party shows the user's name.
            Assert.Equal(("Unassigned", "dan Tester"), (list[0].DriverName, list[1].DriverName));
        }

        [Fact]
        public void AReservationsWaitIsMeasuredInTheCompanysTime()
        {
            int company = Db.NewCompany(out string key);
            int a = Db.NewPlace(company, "Hotel"), b = Db.NewPlace(company, "Airport");
            // The times are written in New York time, the company's zone, so the service sees R1
            // as 30 minutes late and R2 as 90 minutes ahead.
            DateTime now = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "America/New_York");
            int late = Db.NewParty(company, "R1", a, b, 7, -1, 12, now.AddMinutes(-30));
            int ahead = Db.NewParty(company, "R2", a, b, 7, -1, 12, now.AddMinutes(90));

            // User id "0" is passed here, and the company's parties are still listed.
            var list = service.AllAssignmentsDashboard(company, "0", "Android", key).data.PartiesList;

            Assert.Equal(new[] { late, ahead }, list.Select(p => p.PartyId_Pk));
            Assert.Equal("overdue", list[0].WaitingColor);
            Assert.NotEqual("overdue", list[1].WaitingColor);
            // Wait is in minutes. The 88 to 90 range leaves room for the seconds that pass between
            // creating R2 and the call.
            Assert.InRange(list[1].Wait.Value, 88, 90);
        }

        [Fact]
        public void DashboardLeavesOutFinishedAndLongGoneGmapParties()
        {
            int company = Db.NewCompany(out string key);
            int a = Db.NewPlace(company, "Hotel"), b = Db.NewPlace(company, "Airport");
            // G1 and G2 share status 24 and differ only in how long ago GmapTime was set.
            int recent = Db.NewParty(company, "G1", a, b, 24);
            int gone = Db.NewParty(company, "G2", a, b, 24);
            Db.Execute("UPDATE Party SET GmapTime = NOW() - INTERVAL 5 MINUTE WHERE PartyId_Pk = @p0", recent);
            Db.Execute("UPDATE Party SET GmapTime = NOW() - INTERVAL 31 MINUTE WHERE PartyId_Pk = @p0", gone);
            Db.NewParty(company, "G3", a, b, 6);
            Db.NewParty(company, "G4", a, b, 8);
            int other = Db.NewCompany(out _);
            Db.NewParty(other, "G5", a, b, 7);

            var result = service.AllAssignmentsDashboard(company, "0", "Android", key);

            // Only G1 remains. A GmapTime 5 minutes old keeps a party and one 31 minutes old drops
            // it. G3 and G4, with status 6 and 8, are left out, and G5 belongs to another company.
            Assert.Equal(new[] { recent }, result.data.PartiesList.Select(p => p.PartyId_Pk));
            // Moving G1 to status 6 empties the dashboard, which then answers 117 rather than
            // success with an empty list.
            Db.Execute("UPDATE Party SET Status = 6 WHERE PartyId_Pk = @p0", recent);
            Assert.Equal("117", service.AllAssignmentsDashboard(company, "0", "Android", key).ResposeCode);
        }

        [Fact]
        public void PartyInfoByCodeFindsTheCompanysPartyOnly()
        {
            int company = Db.NewCompany(out string key);
            int a = Db.NewPlace(company, "Hotel"), b = Db.NewPlace(company, "Airport");
            // Status 59 and type 12 come back as "Pending" and "Reservation", and 2 + 2 gives Size
            // 4.
            int party = Db.NewParty(company, "R1", a, b, 59, -1, 12, new DateTime(2026, 12, 24, 9, 5, 0), 2, 2);
            int other = Db.NewCompany(out _);
            Db.NewParty(other, "R2", a, b);

            var result = service.GetPartyInfoByCode(company.ToString(), "R1", "Android", key);

            var found = result.data.Single();
            Assert.Equal((party, "Reservation", "Pending", (int?)4), (found.PartyId, found.PartyType, found.PartyStatus, found.Size));
            // Booking_Date is month/day/year with an unpadded 12-hour time. LocFrom and LocTo
            // carry place names, not ids.
            Assert.Equal(("12/24/2026 9:05 AM", "Hotel", "Airport"), (found.Booking_Date, found.LocFrom, found.LocTo));
            // R2 exists only in another company, so looking it up under this company gives 105.
            Assert.Equal("105", service.GetPartyInfoByCode(company.ToString(), "R2", "Android", key).ResposeCode);
        }

        [Fact]
        public void PartyHistoryRecordsTheMessageForTheCompanysParty()
        {
            int company = Db.NewCompany(out string key);
            int a = Db.NewPlace(company, "Hotel");
            int party = Db.NewParty(company, "H1", a, a);
            int other = Db.NewCompany(out _);
            int foreign = Db.NewParty(other, "H2", a, a);

            var result = service.PartyHistory(company.ToString(), party.ToString(), "Guest called", "meg", "Android", key);
            // This call's response is not checked. The test only confirms that no history row is
            // written for the other company's party.
            service.PartyHistory(company.ToString(), foreign.ToString(), "Not ours", "meg", "Android", key);
            // A party id that is not a number gives 101.
            var failed = service.PartyHistory(company.ToString(), "not-a-number", "Guest called", "meg", "Android", key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal("101", failed.ResposeCode);
            // The row is stored with FieldName "New Record" and the user name passed in the call.
            Assert.Equal("meg", Db.Scalar("SELECT UserName FROM PartyHistory WHERE PartyId_Fk = @p0 AND Message = 'Guest called' AND FieldName = 'New Record'", party));
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM PartyHistory WHERE PartyId_Fk = @p0", foreign)));
        }

        [Fact]
        public void NotesComeAsInternalAndExternalListsByStatusAndPartyType()
        {
            int company = Db.NewCompany(out string key);
            // Luggage is internal only and Curbside is external only. VIP is both, with type 12.
            // Old is both, but with status 0.
            Db.Insert("INSERT INTO Notes (CompanyId_Fk, NotesName, InternalNotes, ExternalNotes, NoteType, Status) VALUES " +
                "(@p0, 'Luggage', 1, 0, 0, 1), (@p0, 'Curbside', 0, 1, 0, 1), (@p0, 'VIP', 1, 1, 12, 1), (@p0, 'Old', 1, 1, 0, 0)", company);
            int other = Db.NewCompany(out _);
            Db.Insert("INSERT INTO Notes (CompanyId_Fk, NotesName, InternalNotes, ExternalNotes) VALUES (@p0, 'Theirs', 1, 1)", other);

            // The arguments after the company are the status and then the party type. Type 0
            // returns the notes of every type.
            var all = service.GetnternalAndExtrenalNotes(company, 1, 0, "Android", key);
            // With type 11, VIP (type 12) drops out while Curbside (type 0) stays, so type 0 notes
            // apply to any party type.
            var dispatch = service.GetnternalAndExtrenalNotes(company, 1, 11, "Android", key);
            var retired = service.GetnternalAndExtrenalNotes(company, 0, 0, "Android", key);

            Assert.Equal("1", all.ResposeCode);
            Assert.Equal(new[] { "Luggage", "VIP" }, all.InternalNotes.Select(n => n.NotesName));
            Assert.Equal(new[] { "Curbside", "VIP" }, all.ExternalNotes.Select(n => n.NotesName));
            Assert.Equal(company, all.ExternalNotes[0].CompanyId_Fk);
            Assert.Equal(new[] { "Curbside" }, dispatch.ExternalNotes.Select(n => n.NotesName));
            Assert.False(retired.InternalNotes.Single().status);
            // A company with no notes gives 101. The first company's key is reused here, as it is
            // for the next company.
            Assert.Equal("101", service.GetnternalAndExtrenalNotes(Db.NewCompany(out _), 1, 0, "Android", key).ResposeCode);
            int inside = Db.NewCompany(out _);
            Db.Insert("INSERT INTO Notes (CompanyId_Fk, NotesName, InternalNotes, ExternalNotes, NoteType, Status) VALUES (@p0, 'Keys', 1, 0, 0, 1)", inside);
            // A company with only an internal note still succeeds, so an empty external list is
            // not a failure.
            var internalOnly = service.GetnternalAndExtrenalNotes(inside, 1, 0, "Android", key);
            Assert.Equal("1", internalOnly.ResposeCode);
            Assert.Equal(new[] { "Keys" }, internalOnly.InternalNotes.Select(n => n.NotesName));
        }

        [Fact]
        public void FromToLocationsListTheCompanysPlaces()
        {
            int company = Db.NewCompany(out string key);
            // Only Airport is marked as an airline place.
            int hotel = Db.NewPlace(company, "Hotel"), airport = Db.NewPlace(company, "Airport", airline: true);
            Db.NewPlace(Db.NewCompany(out _), "Elsewhere");

            var result = service.GetFromToLocations(company, "Android", key);

            Assert.Equal("1", result.ResposeCode);
            // Airport comes before Hotel. IsAirline is false, not null, for the place that is not
            // an airline.
            Assert.Equal(new[] { (airport, (bool?)true), (hotel, (bool?)false) }, result.FromToLocations.Select(l => (l.SubLocationId_Pk, l.IsAirline)));
            // A company with no places gives 101.
            Assert.Equal("101", service.GetFromToLocations(Db.NewCompany(out _), "Android", key).ResposeCode);
        }

        [Fact]
        public void PaymentsOfferTheCompanysOptionsButNotCollectAtPickup()
        {
            int company = Db.NewCompany(out string key);
            // Cash has status 0. Collect is active, but the test name says it must not be offered.
            Db.Insert("INSERT INTO PaymentOption (Id, CompanyId_Fk, Name, Status) VALUES (56, @p0, 'Credit', 1), (55, @p0, 'Account', 1), (57, @p0, 'Cash', 0), (58, @p0, 'Collect', 1)", company);

            var result = service.GetPayments(company, key);

            Assert.Equal("1", result.ResposeCode);
            // Only Account and Credit remain, listed with Account first.
            Assert.Equal(new[] { "Account", "Credit" }, result.data.PaymentTypelist.Select(p => p.Name));
            // The gratuity list has five entries, although this test seeds none.
            Assert.Equal(5, result.data.GratuiatyList.Count);
            // A company with no payment options gives 117.
            Assert.Equal("117", service.GetPayments(Db.NewCompany(out _), key).ResposeCode);
        }
    }
}
