/*
 * Tests the parking lookups of the AllAssignments service against rows each test inserts itself.
 * These lookups are permit lists by date range, by type and by lot, barcode scans, parking
 * packages and lots, and vehicle makes and models. The static Parking helper seeds ParkingType,
 * ParkingLot and ParkingPermit rows. Most tests create a fresh company, plus a second one when
 * they must prove that another company's rows stay out. The vehicle tests use Guid-unique names
 * instead, because those tables carry no company. Response codes are compared as strings, with "1"
 * for success, next to the counts, grouping, ordering and filtering of the returned data.
 */
using System;
using System.Linq;
using DalsaNo.Services.AllAssignments;
using ShuttleQEntities;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Parking types, lots and permits of a company, for the parking tests.
    /// </summary>
    static class Parking
    {
        /// <summary>
        /// Adds a parking type of the company with a fixed cost of 10. Status defaults to 1, and a
        /// test passes 0 to seed a type that the package listing must skip.
        /// </summary>
        public static int Type(int companyId, string name, int status = 1)
        {
            return (int)Db.Insert("INSERT INTO ParkingType (CompanyId_Fk, Name, Cost, Status) VALUES (@p0, @p1, 10, @p2)", companyId, name, status);
        }

        /// <summary>
        /// Adds a lot under a type of the company. Status 0 seeds a closed lot, which the location
        /// listing must leave out.
        /// </summary>
        public static int Lot(int companyId, int typeId, string name, int status = 1)
        {
            return (int)Db.Insert("INSERT INTO ParkingLot (CompanyId_Fk, ParkingTypeId_Fk, Name, Status) VALUES (@p0, @p1, @p2, @p3)", companyId, typeId, name, status);
        }

        /// <summary>
        /// A permit from the given day of December 2026 at 9:00 for a number of days, charged 30
        /// plus 5 of tax, service and passenger cost.
        /// </summary>
        public static int Permit(int companyId, int typeId, int? lotId, string barcode, int day, int days, int status = 7, int adults = 2, int children = 0, int payment = 58)
        {
            // The year and month are fixed, so day must be a valid December day. The stay ends the
            // given number of days later at the same hour: day 10 with days 3 runs from 10 to 13
            // December at 9:00.
            var from = new DateTime(2026, 12, day, 9, 0, 0);
            // @p3 appears twice, so the barcode is also stored as the guest's LastName, which the
            // barcode test reads back. Status defaults to 7 and payment option to 58; lotId may be
            // null for a permit without a lot.
            return (int)Db.Insert("INSERT INTO ParkingPermit (CompanyId_Fk, ParkingTypeId_Fk, ParkingLotId_Fk, Barcode, FromDate, ToDate, Status, FirstName, LastName, AdultCount, ChildCount, PaymentOptionId, ParkingCharge, taxAmount, ServiceTaxAmount, passengercost, TotalCharge, CreatedBy) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, 'Guest', @p3, @p7, @p8, @p9, 30, 2.5, 1.5, 1, 35, 'test')",
                companyId, typeId, lotId, barcode, from, from.AddDays(days), status, adults, children, payment);
        }
    }

    public class ParkingListTests
    {
        /// <summary>
        /// One service instance serves every call made by the tests of this class.
        /// </summary>
        readonly IAllAssignments service = new AllAssignments();

        [Fact]
        public void PermitsBetweenDatesListsTheActiveAndDeletedPermitsOfTheCompany()
        {
            int company = Db.NewCompany(out string key);
            int user = Db.NewUser(company, "pat", "secret");
            int type = Parking.Type(company, "Daily");
            int lot = Parking.Lot(company, type, "North lot");
            // Of the five permits only B1 and B2 belong in the answer. B3 has status 8, B4 starts
            // on the 25th after the 20 December end, and the last one belongs to the other company
            // even though it reuses the barcode B1.
            int active = Parking.Permit(company, type, lot, "B1", 10, 3, adults: 2, children: 1);
            int deleted = Parking.Permit(company, type, lot, "B2", 12, 1, status: 54, adults: 1);
            Parking.Permit(company, type, lot, "B3", 11, 1, status: 8);
            Parking.Permit(company, type, lot, "B4", 25, 1);
            int other = Db.NewCompany(out _);
            Parking.Permit(other, Parking.Type(other, "Daily"), null, "B1", 10, 3);

            var result = service.GetParkingPermitsBetweenDates(company.ToString(), "12/01/2026", "12/20/2026", user.ToString(), "", key);

            Assert.Equal("1", result.ResposeCode);
            // 2(4) counts two permits and their persons: B1 has 2 adults and 1 child and B2 1
            // adult, so 3 + 1 = 4. The deleted permit with status 54 is listed alongside the
            // active one.
            Assert.Equal("2(4)", result.data.PartyAllcounts);
            var permits = result.data.ParkingType.Single().ParkingList;
            Assert.Equal(new[] { active, deleted }, permits.Select(p => p.ParkingPermitId));
            // TDays 3 is the permit's day count and TotalCharge 35 the total stored by the helper.
            // Payment option 58 is shown as Collect@PickUp.
            Assert.Equal(new object[] { "Daily", "North lot", 3, 35m, "Collect@PickUp" }, new object[] { permits[0].ParkingTypeName, permits[0].LocationName, permits[0].TDays, permits[0].TotalCharge, permits[0].PaymentOption });
        }

        [Fact]
        public void PermitsByParkingTypeAreGroupedUnderTheirTypeInTheFilteredStatuses()
        {
            int company = Db.NewCompany(out string key);
            int user = Db.NewUser(company, "pat", "secret");
            int daily = Parking.Type(company, "Daily");
            int valet = Parking.Type(company, "Valet");
            Parking.Permit(company, valet, null, "V1", 10, 2, adults: 3, payment: 56);
            Parking.Permit(company, daily, null, "D1", 11, 2, adults: 2);
            Parking.Permit(company, daily, null, "D2", 12, 2, adults: 1);
            // Under the status filter "7", V2 with status 4 is left out of every count below.
            Parking.Permit(company, valet, null, "V2", 12, 2, status: 4);

            var result = service.GetParkingPermitsBetweenDatesParkingType(company.ToString(), "12/01/2026", "12/31/2026", user.ToString(), "", key, "7");

            // Three permits with 3 + 2 + 1 = 6 persons. Per type, Daily has D1 and D2 with 2 + 1 =
            // 3 and Valet only V1 with 3, and the headers come in type-name order although a Valet
            // permit was seeded first.
            Assert.Equal("3(6)", result.data.PartyAllcounts);
            Assert.Equal(new[] { "Daily 2(3)", "Valet 1(3)" }, result.data.ParkingType.Select(t => t.ParkingHeader));
            // Valet is the second group, and its single permit reports V1's payment option 56 as
            // text.
            Assert.Equal("56", result.data.ParkingType[1].ParkingList.Single().PaymentOptionId);
        }

        [Fact]
        public void PermitsByLocationAreGroupedUnderTheirLot()
        {
            int company = Db.NewCompany(out string key);
            int user = Db.NewUser(company, "pat", "secret");
            int type = Parking.Type(company, "Daily");
            int north = Parking.Lot(company, type, "North lot");
            int south = Parking.Lot(company, type, "South lot");
            Parking.Permit(company, type, south, "S1", 10, 2, adults: 4);
            Parking.Permit(company, type, north, "N1", 11, 2, adults: 1);
            Parking.Permit(company, type, north, "N2", 12, 2, adults: 1);

            // Statuses are passed as a comma list, and all three permits here have status 7.
            var result = service.GetParkingPermitsBetweenDatesParkingLocation(company.ToString(), "12/01/2026", "12/31/2026", user.ToString(), "", key, "7,4");

            Assert.Equal("1", result.ResposeCode);
            // Lots are ordered by name although the South permit was seeded first. North holds two
            // permits of 1 person each, and South one permit of 4.
            Assert.Equal(new[] { "North lot 2(2)", "South lot 1(4)" }, result.data.ParkingType.Select(t => t.ParkingHeader));
        }

        [Fact]
        public void DateRangeTakesStaysCheckInsOrCheckOutsAndRefusesAWrongKeyOrDate()
        {
            int company = Db.NewCompany(out string key);
            string user = Db.NewUser(company, "pat", "secret").ToString();
            int type = Parking.Type(company, "Daily");
            // leaving runs from 5 to 14 December and arriving from 14 to 16, while X runs from 20
            // to 22. Only the first two therefore touch a range that starts and ends on 14
            // December.
            int leaving = Parking.Permit(company, type, null, "E", 5, 9);
            int arriving = Parking.Permit(company, type, null, "L", 14, 2);
            Parking.Permit(company, type, null, "X", 20, 2);
            // list varies the command, the start date and the key, with the end fixed at
            // 12/14/2026. The empty status filter lets the status-7 permits through.
            Func<string, string, string, ParkingEntityResult> list = (command, from, k) => service.GetParkingPermitsBetweenDatesParkingType(company.ToString(), from, "12/14/2026", user, command, k, "");
            Func<ParkingEntityResult, int[]> ids = r => r.data.ParkingType.SelectMany(t => t.ParkingList).Select(p => p.ParkingPermitId).ToArray();

            // CHECKIN matches arriving, which starts on the 14th, and CHECKOUT matches leaving,
            // which ends that day. An empty command takes both, and a start date in yyyy-MM-dd
            // form is accepted as well as MM/dd/yyyy.
            Assert.Equal(new[] { arriving }, ids(list("CHECKIN", "12/14/2026", key)));
            Assert.Equal(new[] { leaving }, ids(list("CHECKOUT", "12/14/2026", key)));
            Assert.Equal(new[] { leaving, arriving }, ids(list("", "2026-12-14", key)));
            // A key that is not the company's gives 103. 14/14/2026 has month 14, so it is not a
            // date and gives 104.
            Assert.Equal("103", list("", "12/14/2026", "wrong-key").ResposeCode);
            Assert.Equal("104", list("", "14/14/2026", key).ResposeCode);
        }

        [Fact]
        public void BarcodeScanGivesThePermit()
        {
            int company = Db.NewCompany(out string key);
            int type = Parking.Type(company, "Valet");
            Parking.Permit(company, type, Parking.Lot(company, type, "Garage"), "T-100", 10, 3, adults: 2, children: 1);

            var result = service.GetParkingInfoByBarcode(new BarCode { UniqueCode = "T-100" }, company.ToString(), "Android", key, "0");

            Assert.Equal("1", result.ResposeCode);
            // ParkingDays comes back as the text "3", and Charged 30.0 is the parking charge
            // without the 5 of extras. Size 3 is 2 adults plus 1 child, and status 7 reads as
            // Active.
            Assert.Equal(new object[] { "T-100", "Valet", "Garage", "Active", "3", "Collect@PickUp", 30.0, 3 },
                new object[] { result.data.LastName, result.data.ParkingTypeName, result.data.LocationName, result.data.ParkingStatus, result.data.ParkingDays, result.data.PaymentStatus, result.data.Charged, result.data.Size });
        }

        [Fact]
        public void BarcodeScanRefusesAWrongKeyOrAnotherCompanysCode()
        {
            int company = Db.NewCompany(out string key);
            int other = Db.NewCompany(out _);
            Parking.Permit(other, Parking.Type(other, "Valet"), null, "T-200", 10, 1);

            // T-200 exists only under the other company. Asked with this company, the code is not
            // found and gives 105 with no data; asked with the other company's id but this
            // company's key, the call gives 103.
            var unknown = service.GetParkingInfoByBarcode(new BarCode { UniqueCode = "T-200" }, company.ToString(), "Android", key, "0");
            var wrongKey = service.GetParkingInfoByBarcode(new BarCode { UniqueCode = "T-200" }, other.ToString(), "Android", key, "0");

            Assert.Equal("105", unknown.ResposeCode);
            Assert.Null(unknown.data);
            Assert.Equal("103", wrongKey.ResposeCode);
        }

        [Fact]
        public void PackagesAreTheParkingTypesTheCompanyOffers()
        {
            int company = Db.NewCompany(out string key);
            int valet = Parking.Type(company, "Valet");
            int daily = Parking.Type(company, "Daily");
            // The type with status 0 and the other company's type are not offered. The two
            // remaining packages come back in name order, Daily before Valet.
            Parking.Type(company, "Retired", status: 0);
            int other = Db.NewCompany(out _);
            Parking.Type(other, "Other");

            var result = service.GetParkingPackages(company, key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(new[] { daily, valet }, result.data.Select(p => p.PackageId));
            Assert.Equal(new[] { "Daily", "Valet" }, result.data.Select(p => p.Name));
            // A company without parking types answers 117.
            Assert.Equal("117", service.GetParkingPackages(Db.NewCompany(out _), key).ResposeCode);
        }

        [Fact]
        public void LocationsAreTheOpenLotsOfAPackage()
        {
            int company = Db.NewCompany(out string key);
            int type = Parking.Type(company, "Valet");
            int south = Parking.Lot(company, type, "South lot");
            int north = Parking.Lot(company, type, "North lot");
            // The closed lot and the lot under the Daily type stay out, and North comes before
            // South by name although it was inserted later.
            Parking.Lot(company, type, "Closed lot", status: 0);
            Parking.Lot(company, Parking.Type(company, "Daily"), "Daily lot");

            var result = service.GetParkingLocation(type, key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(new[] { north, south }, result.data.Select(l => l.ParkingLocationId));
            Assert.All(result.data, l => Assert.Equal("Valet", l.ParkingTypeName));
            // A type with no lots answers 117.
            Assert.Equal("117", service.GetParkingLocation(Parking.Type(company, "Empty"), key).ResposeCode);
        }

        [Fact]
        public void MakesInUseAreListed()
        {
            // VehicleMake rows are not tied to a company, so the Guid keeps this name apart from
            // rows that other tests or runs left in the table.
            string name = "Make " + Guid.NewGuid().ToString("N");
            int make = (int)Db.Insert("INSERT INTO VehicleMake (Name) VALUES (@p0)", name);
            // This row shares the name's prefix but has Status 0. The Single with StartsWith below
            // proves that it is not listed.
            Db.Insert("INSERT INTO VehicleMake (Name, Status) VALUES (@p0, 0)", name + " old");

            var result = service.GetvehicleMakes("MAKE", "k");

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(name, result.data.Single(m => m.Name.StartsWith(name)).Name);
            // The listed make carries the id of the row inserted above.
            Assert.Equal(make, result.data.Single(m => m.Name == name).MakeId);
        }

        [Fact]
        public void ModelsAreThoseOfTheMake()
        {
            int make = (int)Db.Insert("INSERT INTO VehicleMake (Name) VALUES (@p0)", "Make " + Guid.NewGuid().ToString("N"));
            int other = (int)Db.Insert("INSERT INTO VehicleMake (Name) VALUES (@p0)", "Make " + Guid.NewGuid().ToString("N"));
            // Gamma belongs to the other make and Old has Status 0. Only Alpha and Beta come back,
            // in name order although Beta was inserted first.
            Db.Insert("INSERT INTO VehicleModel (MakeId_Fk, Name) VALUES (@p0, 'Beta'), (@p0, 'Alpha'), (@p1, 'Gamma')", make, other);
            Db.Insert("INSERT INTO VehicleModel (MakeId_Fk, Name, Status) VALUES (@p0, 'Old', 0)", make);

            var result = service.GetvehicleModels(make, "MODEL", "k");

            Assert.Equal(new[] { "Alpha", "Beta" }, result.data.Select(m => m.Name));
            Assert.All(result.data, m => Assert.Equal(make, m.MakeId));
            // Make id 0 has no models and answers 117.
            Assert.Equal("117", service.GetvehicleModels(0, "MODEL", "k").ResposeCode);
        }
    }
}
