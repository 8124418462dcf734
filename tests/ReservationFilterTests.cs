/*
 * Tests the reservation filters and the reservation list and bulk update of the AllAssignments
 * service. Filter builds a FilterData and Bulk builds a ResBulkUpdate, whose partyIds is a comma
 * list ending in a comma. Each test seeds its own company, users, places and parties. Most calls
 * go to the service object directly, and the notice test posts through the hosted service. Results
 * are checked both through response codes and descriptions and by reading Party, PartyHistory and
 * TX_Message rows back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalsaNo.Services.AllAssignments;
using ShuttleQEntities;
using Xunit;

namespace Tests
{
    public class ReservationFilterTests
    {
        readonly IAllAssignments service = new AllAssignments();

        /// <summary>
        /// Active and Willcall are set while Gmap stays false. FromLocation is Hotel and ToLocation
        /// is empty, which the first test later fills in.
        /// </summary>
        static FilterData Filter(int company, int user, string name)
        {
            return new FilterData { Companyid = company, UserId = user, FilterName = name, FromLocation = "Hotel", ToLocation = "", CreatedBy = "ann", Active = true, Willcall = true };
        }

        [Fact]
        public void AFilterIsSavedChangedAndDeleted()
        {
            int company = Db.NewCompany(out string key);
            int user = Db.NewUser(company, "ann", "secret");
            var filter = Filter(company, user, "Hotel runs");

            // The same FilterData object, with its name unchanged, goes through insert, update and
            // delete in that order. Once the user's only filter is deleted, reading the filters
            // gives 117.
            Assert.Equal("1", service.InsertFilterLookUp(filter, key).ResposeCode);
            var saved = service.GetFilterLookUpData(company, key, user).FilterData.Single();
            Assert.True(saved.Active && saved.Willcall && !saved.Gmap);
            filter.ToLocation = "Airport";
            filter.Active = false;
            Assert.Equal("1", service.UpdateFilterLookUp(filter, key).ResposeCode);
            saved = service.GetFilterLookUpData(company, key, user).FilterData.Single();
            // The joined string checks three fields at once: FromLocation kept, ToLocation changed
            // to Airport, and Active now False.
            Assert.Equal("Hotel/Airport/False", saved.FromLocation + "/" + saved.ToLocation + "/" + saved.Active);
            Assert.Equal("1", service.DeleteFilterLookUp(filter, key).ResposeCode);
            Assert.Equal("117", service.GetFilterLookUpData(company, key, user).ResposeCode);
        }

        [Fact]
        public void FiltersAreRefusedOrNotFoundByTheirRules()
        {
            int company = Db.NewCompany(out string key);
            int ann = Db.NewUser(company, "ann", "secret"), bob = Db.NewUser(company, "bob", "secret");
            int stranger = Db.NewUser(Db.NewCompany(out string otherKey), "eve", "secret");
            service.InsertFilterLookUp(Filter(company, ann, "Mine"), key);

            // A second filter with the same name for the same user gives 106, and a blank name
            // gives 104. A user of another company gives 107, and the other company's key gives
            // 103.
            Assert.Equal("106", service.InsertFilterLookUp(Filter(company, ann, "Mine"), key).ResposeCode);
            Assert.Equal("104", service.InsertFilterLookUp(Filter(company, ann, " "), key).ResposeCode);
            Assert.Equal("107", service.InsertFilterLookUp(Filter(company, stranger, "Theirs"), key).ResposeCode);
            Assert.Equal("103", service.InsertFilterLookUp(Filter(company, ann, "Other"), otherKey).ResposeCode);
            // bob has no filter named Mine, so updating it gives 105, as does deleting ann's
            // unknown filter None. Listing with the other key gives 103, and bob's empty list
            // gives 117.
            Assert.Equal("105", service.UpdateFilterLookUp(Filter(company, bob, "Mine"), key).ResposeCode);
            Assert.Equal("105", service.DeleteFilterLookUp(Filter(company, ann, "None"), key).ResposeCode);
            Assert.Equal("103", service.GetFilterLookUpData(company, otherKey, ann).ResposeCode);
            Assert.Equal("117", service.GetFilterLookUpData(company, key, bob).ResposeCode);
        }

        [Fact]
        public void ReservationListHoldsTheOpenReservationsBookedBetweenTheDates()
        {
            int company = Db.NewCompany(out string key);
            int from = Db.NewPlace(company, "Hotel"), to = Db.NewPlace(company, "Airport");
            Db.NewParty(company, "LATE", from, to, status: 59, typeId: 12, booking: new DateTime(2027, 3, 11, 18, 0, 0));
            Db.NewParty(company, "EARLY", from, to, status: 4, typeId: 12, booking: new DateTime(2027, 3, 10, 7, 0, 0));
            Db.NewParty(company, "DONE", from, to, status: 6, typeId: 12, booking: new DateTime(2027, 3, 10, 8, 0, 0));
            Db.NewParty(company, "DISPATCH", from, to, typeId: 11, booking: new DateTime(2027, 3, 10, 9, 0, 0));
            Db.NewParty(company, "AFTER", from, to, typeId: 12, booking: new DateTime(2027, 3, 12, 0, 0, 0));
            int other = Db.NewCompany(out string otherKey);
            Db.NewParty(other, "OTHER", Db.NewPlace(other, "Inn"), Db.NewPlace(other, "Port"), typeId: 12, booking: new DateTime(2027, 3, 10, 9, 0, 0));

            // The range 10 to 11 March is given in two date formats. DONE (status 6), DISPATCH
            // (type 11), AFTER (midnight of the 12th) and the other company's party stay out. LATE
            // at 18:00 on the 11th shows that the whole end day counts, and EARLY comes first by
            // booking time.
            var result = service.ReservationList(company, "03/10/2027", "2027-03-11", "Android", key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(new[] { "EARLY", "LATE" }, result.data.PartiesList.Select(p => p.Code));
            // EARLY reads as WILLCALL with its places joined as "Hotel - Airport", and Res_Hours 7
            // is the hour of its 7:00 booking.
            Assert.Equal("WILLCALL/Hotel - Airport/7", result.data.PartiesList[0].Activity + "/" + result.data.PartiesList[0].LocFromTo + "/" + result.data.PartiesList[0].Res_Hours);
            // A range without parties gives 117, and so does the impossible date 30 February.
            Assert.Equal("117", service.ReservationList(company, "03/13/2027", "03/20/2027", "Android", key).ResposeCode);
            Assert.Equal("117", service.ReservationList(company, "02/30/2027", "03/20/2027", "Android", key).ResposeCode);
        }

        static ResBulkUpdate Bulk(int company, string ids)
        {
            // ModifiedBy is the name that the history message of each updated party records.
            return new ResBulkUpdate { companyId = company, partyIds = ids, ModifiedBy = "desk" };
        }

        [Fact]
        public void ReservationBulkUpdateChangesTheCheckedFieldsOfEachReservation()
        {
            int company = Db.NewCompany(out string key);
            int from = Db.NewPlace(company, "Hotel"), to = Db.NewPlace(company, "Airport");
            int driver = Db.NewUser(company, "dan", "secret");
            int first = Db.NewParty(company, "B1", from, to, typeId: 12, booking: new DateTime(2027, 3, 10, 7, 0, 0));
            int second = Db.NewParty(company, "B2", to, from, status: 59, typeId: 12, booking: new DateTime(2027, 3, 11, 9, 0, 0));
            var bulk = Bulk(company, first + "," + second + ",");
            // Each field is applied only together with its chk flag.
            bulk.ReservationTime = "10:15 AM"; bulk.chkTime = true;
            bulk.Driver = driver.ToString(); bulk.chkDriver = true;
            bulk.RoomNumber = "204"; bulk.chkRoom = true;
            // PhoneNumber gets no check flag, so the assertion below expects the party's stored
            // number 555-0199 rather than 555-0111.
            bulk.PhoneNumber = "555-0111";

            var result = service.ReservationBulkUpdate(new List<ResBulkUpdate> { bulk }, "Android", key);

            Assert.Equal("1", result.ResposeCode);
            // The time 10:15 replaces each party's time but keeps its own date, 10 March for the
            // first and 11 March for the second. The second party, with status 59, is still
            // updated, and its row is checked for date and driver only.
            Assert.Equal("2027-03-10 10:15:00/" + driver + "/204/555-0199", Db.Scalar("SELECT CONCAT(Booking_Date, '/', DriverId_Fk, '/', RoomNumber, '/', PhoneNumber) FROM Party WHERE PartyId_Pk = @p0", first));
            Assert.Equal("2027-03-11 10:15:00/" + driver, Db.Scalar("SELECT CONCAT(Booking_Date, '/', DriverId_Fk) FROM Party WHERE PartyId_Pk = @p0", second));
            // Each updated party gets one history row whose message names the modifier desk, so
            // the two parties give a count of 2.
            Assert.Equal(2L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM PartyHistory WHERE PartyId_Fk IN (@p0, @p1) AND Message LIKE '%bulkupdate is done by desk%'", first, second)));
        }

        [Fact]
        public void ReservationBulkUpdateLeavesPartiesItMayNotChange()
        {
            int company = Db.NewCompany(out string key);
            int from = Db.NewPlace(company, "Hotel"), to = Db.NewPlace(company, "Airport");
            int open = Db.NewParty(company, "B3", from, to, typeId: 12, booking: new DateTime(2027, 3, 10, 7, 0, 0));
            int pickedUp = Db.NewParty(company, "B4", from, to, status: 5, typeId: 12);
            int foreignPlace = Db.NewPlace(Db.NewCompany(out string otherKey), "Port");
            // Each request is sent alone through Skip and Take, so every check hits only its own
            // case.
            var bad = new[] { Bulk(company, open + "," + pickedUp + ","), Bulk(company, open + ","), Bulk(company, "999999999,"), Bulk(company, open + ",") };
            bad[1].FromLocation = bad[1].toLocation = from.ToString(); bad[1].chkFrom = bad[1].chkTo = true;
            bad[3].FromLocation = from.ToString(); bad[3].toLocation = foreignPlace.ToString(); bad[3].chkFrom = bad[3].chkTo = true;
            bad[3].ReservationDate = "03/20/2027"; bad[3].chkDate = true;

            // The picked-up party with status 5 refuses the whole request with this description.
            Assert.Equal("Completed/Cancelled/Pick-Up Parties can't be Updated", service.ReservationBulkUpdate(bad.Take(1).ToList(), "Android", key).Description);
            // A pick-up equal to the drop-off gives this description.
            Assert.Equal("Please check PickUp and DropOff locations can not be same!!", service.ReservationBulkUpdate(bad.Skip(1).Take(1).ToList(), "Android", key).Description);
            // No party has id 999999999, so the call gives 101.
            Assert.Equal("101", service.ReservationBulkUpdate(bad.Skip(2).Take(1).ToList(), "Android", key).ResposeCode);
            service.ReservationBulkUpdate(bad.Skip(3).ToList(), "Android", key);
            // After all four calls, open keeps its 7:00 booking of 10 March and its places. bad[1]
            // would have made both places Hotel, and bad[3]'s date of 20 March did not go through
            // with its drop-off of another company.
            Assert.Equal("2027-03-10 07:00:00/" + from + "/" + to, Db.Scalar("SELECT CONCAT(Booking_Date, '/', FromId, '/', ToId) FROM Party WHERE PartyId_Pk = @p0", open));
        }

        [Fact]
        public void ReservationBulkUpdateNoticesGoByMailWhileTextsStayBehindThePackage()
        {
            int company = Db.NewCompany(out string key);
            int driver = Db.NewUser(company, "dan", "secret");
            // The driver is set to take both texts and e-mails.
            Db.Execute("UPDATE Users SET Text = 1, EmailComm = 1, Email = 'dan@example.test' WHERE UserId_Pk = @p0", driver);
            // The company's notice templates have types 79 and 17.
            Db.Execute("INSERT INTO Notification (CompanyId_Fk, TypeId, Message, EmailSubject) VALUES (@p0, 79, 'Hi ::p::, now ::t::', 'Changed'), (@p0, 17, '::cfm:: is yours', 'Assigned')", company);
            int party = Db.NewParty(company, "B5", Db.NewPlace(company, "Hotel"), Db.NewPlace(company, "Airport"), typeId: 12, booking: new DateTime(2027, 3, 10, 7, 0, 0));
            Db.Execute("UPDATE Party SET Email = 'guest@example.test' WHERE PartyId_Pk = @p0", party);
            var bulk = Bulk(company, party + ",");
            // The driver change is checked together with the notify, text and e-mail flags.
            bulk.Driver = driver.ToString(); bulk.chkDriver = bulk.chkNotifyDriver = bulk.chkSendText = bulk.chkSendEmail = true;

            // The notices read App_Data of the hosted services, so this goes through the host.
            var result = Http.Post<ReservationBulkUpdateResult>("/AllAssignments/AllAssignments.svc/ReservationBulkUpdate?deviceType=Android&Key=" + key, new List<ResBulkUpdate> { bulk });

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(driver, Convert.ToInt32(Db.Scalar("SELECT DriverId_Fk FROM Party WHERE PartyId_Pk = @p0", party)));
            // One history row is written for the party, and no TX_Message row is logged for the
            // company.
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM PartyHistory WHERE PartyId_Fk = @p0", party)));
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM TX_Message WHERE companyId = @p0", company)));
        }
    }
}
