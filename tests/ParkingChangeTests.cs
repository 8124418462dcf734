/*
 * Tests the assignments service's parking permit operations in process: bulk updates, cancel and
 * delete, texts, saved filters, and cash and card payments. Each test builds its own company,
 * parking types, lots and permits through Parking and Db, then checks the results with SQL.
 * Several tests add a permit of another company to show that changes stay inside the caller's
 * company. Two vehicle checks go through Http instead, so that test needs the services running. As
 * with party payments, a card charge counts as paid only while Stripe.ChargeService.StatusForTests
 * is succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalsaNo.Services.AllAssignments;
using ShuttleQEntities;
using Xunit;

namespace Tests
{
    public class ParkingChangeTests
    {
        readonly IAllAssignments service = new AllAssignments();

        static long Count(string sql, params object[] values)
        {
            return Convert.ToInt64(Db.Scalar(sql, values));
        }

        [Fact]
        public void BulkUpdateGivesTheListedPermitsOfTheCompanyTheCheckedValues()
        {
            int company = Db.NewCompany(out string key);
            int type = Parking.Type(company, "Daily");
            // Permit a has a lot and permit b has none, and both belong to the company under test.
            int a = Parking.Permit(company, type, Parking.Lot(company, type, "North lot"), "A", 10, 2);
            int b = Parking.Permit(company, type, null, "B", 11, 2);
            int south = Parking.Lot(company, type, "South lot"), weekly = Parking.Type(company, "Weekly");
            int other = Db.NewCompany(out _);
            // A permit of another company with the same code A is listed too, and the update must
            // leave it alone.
            int foreign = Parking.Permit(other, Parking.Type(other, "Daily"), null, "A", 10, 2);

            // Only fields whose check flag is set are applied: lot, space, to-date and internal
            // notes. ExternalNotes has no flag set, so Notes stays empty. The type stays Daily
            // even though Weekly is given, as the count below requires.
            var result = service.ParkingBulkUpdate(new ParkBulkUpdate
            {
                CompanyId = company, ParkingIds = a + "," + b + "," + foreign, ParkingTypeId = weekly, ParkingLocId = south, chkParkingLoc = true,
                ParkingSpace = "S-9", chkParkingSpace = true, ToDate = "2026-12-20 10:00", chkToDate = true, InternalNotes = "vip",
                chkIntNotes = true, ExternalNotes = "not applied", ModifiedBy = "pat", CompanyKey = key
            }, "Android", key);

            Assert.Equal("1", result.ResposeCode);
            // The type matched here is the original Daily type, and the two matching permits are a
            // and b.
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM ParkingPermit WHERE CompanyId_Fk = @p0 AND ParkingLotId_Fk = @p1 AND ParkingSpaceNo = 'S-9' AND ToDate = '2026-12-20 10:00' AND InternalNotes = 'vip' AND Notes = '' AND ParkingTypeId_Fk = @p2 AND ModifiedBy = 'pat'", company, south, type));
            // There is one BulkUpdate history row per changed permit and none for the foreign one.
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM ParkingHistory WHERE CompanyId_Fk = @p0 AND Options = 'BulkUpdate'", company));
            Assert.Equal("", Db.Scalar("SELECT ParkingSpaceNo FROM ParkingPermit WHERE ParkingPermitId_Pk = @p0", foreign));
        }

        [Fact]
        public void BulkUpdateChecksTheVehicleAndTheDates()
        {
            int company = Db.NewCompany(out string key);
            int permit = Parking.Permit(company, Parking.Type(company, "Daily"), null, "A", 10, 2);
            // A unique make name keeps this make and its one model, Roadster, apart from rows
            // other tests add to the shared vehicle tables.
            string make = "Make " + Guid.NewGuid().ToString("N");
            long makeId = Db.Insert("INSERT INTO VehicleMake (Name) VALUES (@p0)", make);
            Db.Insert("INSERT INTO VehicleModel (MakeId_Fk, Name) VALUES (@p0, 'Roadster')", makeId);
            // Builds a vehicle-only update for the permit with chkVehicle set, passing -1 for type
            // and lot.
            Func<string, string, ParkBulkUpdate> vehicle = (model, color) => new ParkBulkUpdate { CompanyId = company, ParkingIds = permit.ToString(), ParkingTypeId = -1, ParkingLocId = -1, CarMake = make, CarModel = model, CarColor = color, CarTagNumber = "TAG1", chkVehicle = true, ModifiedBy = "pat", CompanyKey = key };
            string url = "/AllAssignments/AllAssignments.svc/ParkingBulkUpdate?deviceType=Android&Key=" + key;

            var unknownModel = service.ParkingBulkUpdate(vehicle("Hovercar", "Silver"), "Android", key);
            // This call and the last one go over HTTP, so the color check also runs through the
            // host's JSON binding.
            var unknownColor = Http.Post<ParkingBulkUpdateResult>(url, vehicle("Roadster", "Mauve"));
            // A park-in date after the permit's park-out is refused with 101.
            var parkInAfterParkOut = service.ParkingBulkUpdate(new ParkBulkUpdate { CompanyId = company, ParkingIds = permit.ToString(), FromDate = "2026-12-15 09:00", chkFromDate = true, CompanyKey = key }, "Android", key);
            // This check runs between the refused calls and the accepted one. The permit still has
            // its FromDate of 2026-12-10 09:00 and an empty model, so none of the three refused
            // calls changed it.
            Assert.Equal("", Db.Scalar("SELECT Model FROM ParkingPermit WHERE ParkingPermitId_Pk = @p0 AND FromDate = '2026-12-10 09:00'", permit));
            var known = Http.Post<ParkingBulkUpdateResult>(url, vehicle("Roadster", "Silver"));

            // An unknown model and an unknown color each give 101, with a description that names
            // the value.
            Assert.Equal(new[] { "101", "No Vehicle Models found with name Hovercar" }, new[] { unknownModel.ResposeCode, unknownModel.Description });
            Assert.Equal(new[] { "101", "No Vehicle color found with name Mauve" }, new[] { unknownColor.ResposeCode, unknownColor.Description });
            Assert.Equal("101", parkInAfterParkOut.ResposeCode);
            Assert.Equal("1", known.ResposeCode);
            // After the accepted call the permit has all four vehicle fields and IsVehicleDetails
            // 1.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM ParkingPermit WHERE ParkingPermitId_Pk = @p0 AND Make = @p1 AND Model = 'Roadster' AND Color = 'Silver' AND TagNumber = 'TAG1' AND IsVehicleDetails = 1", permit, make));
        }

        [Fact]
        public void CancelAndDeleteSetTheStatusOfTheListedPermits()
        {
            int company = Db.NewCompany(out string key);
            int type = Parking.Type(company, "Daily");
            int a = Parking.Permit(company, type, null, "A", 10, 2);
            int b = Parking.Permit(company, type, null, "B", 10, 2);
            int c = Parking.Permit(company, type, null, "C", 10, 2);

            // Status 8 is passed to cancel and 54 to delete, and the permits begin at status 7.
            var cancelled = service.ParkingCancel(a + "," + b, company, 8, "pat", "Cancel", key);
            var deleted = service.ParkingDelete(c.ToString(), company, 54, "pat", "Delete", key);

            Assert.Equal(new[] { "1", "1" }, new[] { cancelled.ResposeCode, deleted.ResposeCode });
            Assert.Equal("8,8,54", Db.Scalar("SELECT GROUP_CONCAT(Status ORDER BY ParkingPermitId_Pk) FROM ParkingPermit WHERE CompanyId_Fk = @p0", company));
            // Each of the three permits gets one Status history row with old value 7 and the
            // user's name.
            Assert.Equal(3L, Count("SELECT COUNT(*) FROM ParkingHistory WHERE CompanyId_Fk = @p0 AND FieldName = 'Status' AND OldValue = '7' AND UserName = 'pat'", company));
        }

        [Fact]
        public void CancelRefusesAWrongKeyAStatusOrAnotherCompanysPermits()
        {
            int company = Db.NewCompany(out string key);
            int other = Db.NewCompany(out string otherKey);
            int permit = Parking.Permit(other, Parking.Type(other, "Daily"), null, "A", 10, 2);

            // One company's key does not work for the other company: the answer is 103.
            Assert.Equal("103", service.ParkingCancel(permit.ToString(), other, 8, "pat", "Cancel", key).ResposeCode);
            // Status 7, the starting status, is refused with 106.
            Assert.Equal("106", service.ParkingCancel(permit.ToString(), other, 7, "pat", "Cancel", otherKey).ResposeCode);
            // Naming the other company's permit under this company gives 105.
            Assert.Equal("105", service.ParkingCancel(permit.ToString(), company, 8, "pat", "Cancel", key).ResposeCode);
            // None of the refused calls changed the permit.
            Assert.Equal(7, Convert.ToInt32(Db.Scalar("SELECT Status FROM ParkingPermit WHERE ParkingPermitId_Pk = @p0", permit)));
        }

        [Fact]
        public void ParkingTextsStayBehindThePurchasedPackage()
        {
            int company = Db.NewCompany(out string key);

            // Two phone numbers and a URL-encoded text are sent. Without a package the call
            // answers 1 but stores no message and adds no package.
            var result = service.SendParkngMessage(new List<ParkingRequest> { new ParkingRequest { PhoneNumber = "555-0101" }, new ParkingRequest { PhoneNumber = "555-0102" } },
                "Your%20car%20is%20ready", company.ToString(), "Android", key, "pat");

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM CompanyPackage WHERE CompanyId_Fk = @p0", company));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM TX_Message WHERE companyId = @p0", company));
        }

        [Fact]
        public void FiltersListedAreTheUsersOwn()
        {
            int company = Db.NewCompany(out string key);
            int user = Db.NewUser(company, "pat", "secret");
            int other = Db.NewUser(company, "sam", "secret");
            // Two filters belong to pat and one to sam, with the booleans stored as 1 and 0.
            Db.Insert("INSERT INTO ParkingFilterLookUp (CompanyId_Fk, Userid_Fk, FilterName, Active, Cancel, WillCall, CreatedBy) VALUES (@p0, @p1, 'Open', 1, 0, 1, 'pat'), (@p0, @p1, 'Gone', 0, 1, 0, 'pat'), (@p0, @p2, 'Theirs', 1, 1, 1, 'sam')", company, user, other);

            var result = service.GetParkingFilterLookUpData(company, key, user);

            Assert.Equal("1", result.ResposeCode);
            // Only pat's filters come back, sorted by name, so Gone comes before Open even though
            // Open was inserted first.
            Assert.Equal(new[] { "Gone", "Open" }, result.FilterData.Select(f => f.FilterName));
            // FilterData[1] is Open: active, not cancel, will-call.
            Assert.Equal(new[] { true, false, true }, new[] { result.FilterData[1].Active, result.FilterData[1].Cancel, result.FilterData[1].Willcall });
        }

        [Fact]
        public void AFilterIsSavedChangedAndDeleted()
        {
            int company = Db.NewCompany(out string key);
            int user = Db.NewUser(company, "pat", "secret");
            var filter = new ParkingFilterData { CompanyId = company, UserId = user, FilterName = "Open", CreatedBy = "pat", Active = true, Willcall = true };
            // CONCAT of the three flags gives a string such as 101 for active, not cancel,
            // will-call. After the delete no row matches and the scalar is null.
            string sql = "SELECT CONCAT(Active, Cancel, WillCall) FROM ParkingFilterLookUp WHERE CompanyId_Fk = @p0 AND Userid_Fk = @p1 AND FilterName = 'Open'";

            Assert.Equal("1", service.InsertParkingFilterLookUp(filter, key).ResposeCode);
            Assert.Equal("101", Db.Scalar(sql, company, user));
            // Turning Cancel on and Willcall off changes 101 into 110.
            filter.Cancel = true;
            filter.Willcall = false;
            Assert.Equal("1", service.UpdateParkingFilterLookUp(filter, key).ResposeCode);
            Assert.Equal("110", Db.Scalar(sql, company, user));
            Assert.Equal("1", service.DeleteParkingFilterLookUp(filter, key).ResposeCode);
            Assert.Null(Db.Scalar(sql, company, user));
        }

        [Fact]
        public void FiltersRefuseAWrongKeyADuplicateOrAnUnknownName()
        {
            int company = Db.NewCompany(out string key);
            int user = Db.NewUser(company, "pat", "secret");
            var filter = new ParkingFilterData { CompanyId = company, UserId = user, FilterName = "Open", CreatedBy = "pat" };

            // The order matters: the read, update and delete run before any filter exists, and
            // then one insert is made. The second insert therefore meets a duplicate and gets 104,
            // while a blank name gets 107.
            Assert.Equal("117", service.GetParkingFilterLookUpData(company, key, user).ResposeCode);
            Assert.Equal("103", service.GetParkingFilterLookUpData(company, "wrong-key", user).ResposeCode);
            Assert.Equal("105", service.UpdateParkingFilterLookUp(filter, key).ResposeCode);
            Assert.Equal("105", service.DeleteParkingFilterLookUp(filter, key).ResposeCode);
            Assert.Equal("103", service.InsertParkingFilterLookUp(filter, "wrong-key").ResposeCode);
            service.InsertParkingFilterLookUp(filter, key);
            Assert.Equal("104", service.InsertParkingFilterLookUp(filter, key).ResposeCode);
            Assert.Equal("107", service.InsertParkingFilterLookUp(new ParkingFilterData { CompanyId = company, UserId = user, FilterName = " " }, key).ResposeCode);
        }

        [Fact]
        public void PaymentStatusRecordsTheCashPaymentOfThePermit()
        {
            int company = Db.NewCompany(out string key);
            int permit = Parking.Permit(company, Parking.Type(company, "Daily"), null, "PAY1", 10, 2);

            // Option 57 records a cash payment.
            var result = service.UpdateParkingPaymentStatus("57", "PAY1", company.ToString(), "", "Android", "pat", key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(57, Convert.ToInt32(Db.Scalar("SELECT PaymentOptionId FROM ParkingPermit WHERE ParkingPermitId_Pk = @p0", permit)));
            // Parking payments reuse PaymentTransactionHistory with PartyId_Fk 0 and ParkingId
            // set, and record type P instead of the party's R. The test expects charge 30 and tax
            // 2.5 for the permit Parking.Permit made.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM PaymentTransactionHistory WHERE CompanyId_Fk = @p0 AND ParkingId = @p1 AND PartyId_Fk = 0 AND RecordType = 'P' AND PaymentOption = 'Cash' AND OriginalCharge = 30 AND taxAmount = 2.5", company, permit));
            // The message quotes $35.00 for this permit.
            Assert.Equal("Cash Payment for the amount of $35.00 is done by pat From Android Mobile ", Db.Scalar("SELECT Message FROM ParkingHistory WHERE ParkingPermitId_Fk = @p0", permit));
        }

        [Fact]
        public void PaymentStatusOfAnUnknownCodeRecordsNothing()
        {
            int company = Db.NewCompany(out string key);
            int other = Db.NewCompany(out _);
            // The code PAY2 exists only in another company, so the lookup under this company finds
            // nothing. The result has no response code, and neither company gets a transaction.
            Parking.Permit(other, Parking.Type(other, "Daily"), null, "PAY2", 10, 2);

            var result = service.UpdateParkingPaymentStatus("57", "PAY2", company.ToString(), "", "Android", "pat", key);

            Assert.Null(result.ResposeCode);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM PaymentTransactionHistory WHERE CompanyId_Fk IN (@p0, @p1)", company, other));
        }

        static StripePaymentDetails Card()
        {
            // There is no extra gratuity here, unlike the party card.
            return new StripePaymentDetails { Email = "guest@example.com", CreditCardNo = "4242424242424242", ExpMonth = 12, ExpYear = 2030, Cvv = "123", Currency = "usd" };
        }

        static int PermitWithStripe(out int company, out string key)
        {
            company = Db.NewCompany(out key);
            // Adds this company's Stripe keys, then one Daily permit with code CC1.
            Db.Insert("INSERT INTO AppSettings (CompanyId_Fk, Type, Name, Value) VALUES (@p0, 'Stripe', 'PublicKey', 'pk_local'), (@p0, 'Stripe', 'SecretKey', 'sk_local')", company);
            return Parking.Permit(company, Parking.Type(company, "Daily"), null, "CC1", 10, 2);
        }

        [Fact]
        public void CardPaymentLeftUnpaidRecordsNothing()
        {
            int permit = PermitWithStripe(out int company, out string key);

            var result = service.ParkingCreditCardPayment("56", Card(), "CC1", company.ToString(), "Android", "pat", key);

            // Unpaid: there is no response code, no payment rows are written, and the option stays
            // 58, the permit's starting value.
            Assert.Null(result.ResposeCode);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM PaymentDetails WHERE ParkingId = @p0", permit) + Count("SELECT COUNT(*) FROM PaymentTransactionHistory WHERE ParkingId = @p0", permit));
            Assert.Equal(58, Convert.ToInt32(Db.Scalar("SELECT PaymentOptionId FROM ParkingPermit WHERE ParkingPermitId_Pk = @p0", permit)));
        }

        [Fact]
        public void CardPaymentPaidRecordsTheChargeOnThePermit()
        {
            int permit = PermitWithStripe(out int company, out string key);
            // Declared outside try so the result can be checked after the status is restored.
            CreditCardPaymentResult result;
            Stripe.ChargeService.StatusForTests = "succeeded";
            try
            {
                result = service.ParkingCreditCardPayment("56", Card(), "CC1", company.ToString(), "Android", "pat", key);
            }
            finally
            {
                Stripe.ChargeService.StatusForTests = "failed";
            }

            Assert.Equal("1", result.ResposeCode);
            // The card payment is stored with PartyId_Fk 0, amount 35 and a charge id starting
            // with ch_.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM PaymentDetails WHERE CompanyId_Fk = @p0 AND ParkingId = @p1 AND PartyId_Fk = 0 AND Amount = 35 AND CardNumber = '4242' AND ChargeId LIKE 'ch_%'", company, permit));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM PaymentTransactionHistory WHERE ParkingId = @p0 AND PaymentOption = 'Credit' AND AccountRefNumber = '4242'", permit));
            Assert.Equal(56, Convert.ToInt32(Db.Scalar("SELECT PaymentOptionId FROM ParkingPermit WHERE ParkingPermitId_Pk = @p0", permit)));
            // The permit's history keeps a receipt value built from the charge id.
            Assert.StartsWith("receipt/ch_", (string)Db.Scalar("SELECT NewValue FROM ParkingHistory WHERE ParkingPermitId_Fk = @p0", permit));
        }
    }
}
