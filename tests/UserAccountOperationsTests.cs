/*
 * Tests the UserAccount service for drivers: the driver list, notifications, vehicle data and
 * choice, the shift flag, logout, location categories and sub-locations, and refusals. Each test
 * seeds its own company, and where it proves filtering also a second company whose rows must stay
 * out. Count reads a single number back from the database to check what a call stored or left
 * alone. Response codes are strings, with "1" for success; the others differ per operation, for
 * example a wrong key gives 103 in most calls but 117 in GetNotifications.
 */
using System;
using System.Linq;
using DalsaNo.Services.UserAccount;
using Xunit;

namespace Tests
{
    public class UserAccountOperationsTests
    {
        readonly IUserAccount service = new UserAccount();

        /// <summary>
        /// Converts the first column of the query's result to long. It is used for counts and once
        /// to read the ShiftIn value itself.
        /// </summary>
        static long Count(string sql, params object[] values)
        {
            return Convert.ToInt64(Db.Scalar(sql, values));
        }

        [Fact]
        public void DriversListGivesTheCompanysActiveDriversOutsideDriversAndPlaces()
        {
            int company = Db.NewCompany(out string key);
            int other = Db.NewCompany(out _);
            int ann = Db.NewUser(company, "ann", "p");
            int bob = Db.NewUser(company, "bob", "p");
            // carl is not a driver, dora is set to Status 0 and ed belongs to the other company,
            // so none of them is listed.
            Db.NewUser(company, "carl", "p", driver: false);
            Db.Execute("UPDATE Users SET Status = 0 WHERE UserId_Pk = @p0", Db.NewUser(company, "dora", "p"));
            Db.NewUser(other, "ed", "p");
            Db.Execute("INSERT INTO OtherDriver (CompanyId_Fk, Name, Code, Status) VALUES (@p0, 'Yellow Cab', 'YC', 1), (@p0, 'Blue Van', 'BV', 1), (@p0, 'Old Cab', 'OC', 0), (@p1, 'Far Taxi', 'FT', 1)", company, other);
            Db.NewPlace(company, "Lobby");
            Db.NewPlace(other, "Elsewhere");
            // DefaultQuoateTime 25 comes back as the text QuoateTime "25".
            Db.Execute("UPDATE Company SET DefaultQuoateTime = 25 WHERE CompanyId_Pk = @p0", company);

            var result = service.GetDriversList(company.ToString(), "1", "Android", key, ann.ToString());

            Assert.Equal("1", result.ResposeCode);
            // The list starts with three fixed entries with ids 0, -2 and -1, followed by the
            // company's active drivers ann and bob.
            Assert.Equal(new[] { "0", "-2", "-1", ann.ToString(), bob.ToString() }, result.data.DriversList.Select(d => d.UserId));
            // Old Cab (status 0) and Far Taxi (the other company) are left out. Blue Van comes
            // before Yellow Cab by name, and every outside driver carries UserId "-3".
            Assert.Equal(new[] { "Blue Van", "Yellow Cab" }, result.data.OtherDrivers.Select(d => d.Name));
            Assert.All(result.data.OtherDrivers, d => Assert.Equal("-3", d.UserId));
            // Only the company's own place Lobby appears, not the other company's Elsewhere.
            Assert.Equal("Lobby", result.data.FromToLocations.Single().SubLocation);
            Assert.Equal("25", result.data.QuoateTime);
            // A wrong key gives 103.
            Assert.Equal("103", service.GetDriversList(company.ToString(), "1", "Android", "wrong", ann.ToString()).ResposeCode);
        }

        [Fact]
        public void NotificationsAreTheWeeksMessagesAboutTheDriversPartiesNewestFirst()
        {
            int company = Db.NewCompany(out string key);
            int ann = Db.NewUser(company, "ann", "p");
            int bob = Db.NewUser(company, "bob", "p");
            int place = Db.NewPlace(company, "Lobby");
            int mine = Db.NewParty(company, "A1", place, place, driverId: ann);
            int his = Db.NewParty(company, "B1", place, place, driverId: bob);
            // log inserts a TEXT message for a party, dated @p4 minutes before the database's
            // current time.
            const string log = "INSERT INTO TX_Message (`From`, `To`, Message, PartyId_Fk, companyId, CreatedBy, CommunicationType, ActionType, CreatedDate) VALUES (@p0, '+1555', @p1, @p2, @p3, 'disp', 'TEXT', 'ASSIGN', NOW() - INTERVAL @p4 MINUTE)";
            Db.Execute(log, "+1000", "On the way", mine, company, 60);
            Db.Execute(log, "+1000", "Arriving", mine, company, 5);
            // 8 * 24 * 60 = 11520 minutes is eight days back, older than the week the list covers.
            Db.Execute(log, "+1000", "Last week", mine, company, 8 * 24 * 60);
            // This message is about bob's party, so ann does not see it.
            Db.Execute(log, "+1000", "Not hers", his, company, 1);

            var result = service.GetNotifications(company.ToString(), ann.ToString(), key);

            Assert.Equal("1", result.ResposeCode);
            // Newest first: Arriving from 5 minutes ago comes before On the way from 60 minutes
            // ago.
            Assert.Equal(new[] { "Arriving", "On the way" }, result.data.NotificationMessage.Select(m => m.Message));
            var first = result.data.NotificationMessage[0];
            Assert.Equal(mine, first.PartyId);
            Assert.Equal("ann Tester", first.DriverName);
            Assert.Equal("Guest A1", first.PartyName);
            // MessageLength "8" is the length of "Arriving".
            Assert.Equal("8", first.MessageLength);
            // In this call a wrong key gives 117 rather than 103.
            Assert.Equal("117", service.GetNotifications(company.ToString(), ann.ToString(), "wrong").ResposeCode);
        }

        [Fact]
        public void DriverVehicleDataGivesTheDriverAndTheVehiclesNoOtherDriverHas()
        {
            int company = Db.NewCompany(out string key);
            int other = Db.NewCompany(out _);
            int ann = Db.NewUser(company, "ann", "p");
            int bob = Db.NewUser(company, "bob", "p");
            const string vehicle = "INSERT INTO Driver_Vehicle_Mstr (CompanyId_Fk, MakeName, Model, VehicleImage, Status) VALUES (@p0, @p1, 'X', @p2, @p3)";
            long ford = Db.Insert(vehicle, company, "Ford", "ford.png", 1);
            long kia = Db.Insert(vehicle, company, "Kia", "kia.png", 1);
            long taken = Db.Insert(vehicle, company, "Audi", "audi.png", 1);
            Db.Insert(vehicle, company, "Retired", "old.png", 0);
            Db.Insert(vehicle, other, "Elsewhere", "e.png", 1);
            Db.Execute("UPDATE Users SET VehicleImageId_Fk = @p0 WHERE UserId_Pk = @p1", kia, ann);
            // The Audi becomes bob's, while kia is ann's own choice.
            Db.Execute("UPDATE Users SET VehicleImageId_Fk = @p0 WHERE UserId_Pk = @p1", taken, bob);

            var result = service.GetDriverVehicleData(company.ToString(), "1", "Android", key, ann.ToString());

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(ann, result.DriverData.UserId);
            Assert.Equal(kia.ToString(), result.DriverData.DriverSelectedVehicleId);
            // Ford and Kia come back, with Kia included because it is ann's. Audi is held by bob,
            // Retired has status 0 and Elsewhere belongs to the other company, so all three are
            // left out.
            Assert.Equal(new[] { ford, kia }, result.VehicleData.Select(v => (long)v.Driver_Vehicle_Mstr_Pk));
            // The image path ends in a slash followed by the stored file name.
            Assert.EndsWith("/ford.png", result.VehicleData[0].VehicleImagePath);
        }

        [Fact]
        public void UpdateShiftInStatusSetsTheShiftAndModFlags()
        {
            int company = Db.NewCompany(out string key);
            int ann = Db.NewUser(company, "ann", "p");

            // The text "true" is stored as ShiftIn 1, and mod_yn is set to 1 as well.
            var result = service.UpdateShiftInStatus(ann.ToString(), company.ToString(), "true", "1", "Android", key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM Users WHERE UserId_Pk = @p0 AND ShiftIn = 1 AND mod_yn = 1", ann));
        }

        [Fact]
        public void UpdateDriverVehicleGivesTheDriverAFreeVehicleOfTheCompany()
        {
            int company = Db.NewCompany(out string key);
            int other = Db.NewCompany(out _);
            int ann = Db.NewUser(company, "ann", "p");
            int bob = Db.NewUser(company, "bob", "p");
            const string vehicle = "INSERT INTO Driver_Vehicle_Mstr (CompanyId_Fk, MakeName) VALUES (@p0, 'Van')";
            long free = Db.Insert(vehicle, company);
            long taken = Db.Insert(vehicle, company);
            long elsewhere = Db.Insert(vehicle, other);
            Db.Execute("UPDATE Users SET VehicleImageId_Fk = @p0 WHERE UserId_Pk = @p1", taken, bob);

            // The three calls run in order, and only the first succeeds.
            var result = service.UpdateDriverVehicle(ann.ToString(), company.ToString(), free.ToString(), "Android", key);
            var takenResult = service.UpdateDriverVehicle(ann.ToString(), company.ToString(), taken.ToString(), "Android", key);
            var elsewhereResult = service.UpdateDriverVehicle(ann.ToString(), company.ToString(), elsewhere.ToString(), "Android", key);

            Assert.Equal("1", result.ResposeCode);
            // bob's vehicle gives 107 and the other company's gives 106. ann still has the free
            // vehicle afterwards, so neither refusal overwrote it.
            Assert.Equal("107", takenResult.ResposeCode);
            Assert.Equal("106", elsewhereResult.ResposeCode);
            Assert.Equal(free, Convert.ToInt64(Db.Scalar("SELECT VehicleImageId_Fk FROM Users WHERE UserId_Pk = @p0", ann)));
        }

        [Fact]
        public void LogOutEndsTheShiftForgetsTheDeviceAndRecordsIt()
        {
            int company = Db.NewCompany(out string key);
            int ann = Db.NewUser(company, "ann", "p");
            // ann starts on shift with a device, so the logout has values to clear.
            Db.Execute("UPDATE Users SET ShiftIn = 1, DeviceToken = 'dev-1', DeviceType = 'Android' WHERE UserId_Pk = @p0", ann);

            // The longitude argument -74.1 is the one that lands in DriverHistory.
            var result = service.UserLogOut(ann.ToString(), company.ToString(), "0", "-74.1", "40.7", "ann", "dev-1", "Android", key);

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM Users WHERE UserId_Pk = @p0 AND ShiftIn = 0 AND DeviceToken = '' AND DeviceType = ''", ann));
            // The logout writes one DriverLogout history row with PartyId_Fk -1, tied to no party.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM DriverHistory WHERE UserId_Fk = @p0 AND Message = 'DriverLogout' AND PartyId_Fk = -1 AND Longitude = -74.1", ann));
        }

        [Fact]
        public void LocationCategoryListsTheCompanysActiveOtherCategories()
        {
            int company = Db.NewCompany(out _);
            int other = Db.NewCompany(out _);
            const string category = "INSERT INTO Location (CompanyId_Fk, Name, Code, Status) VALUES (@p0, @p1, @p2, @p3)";
            // Only the company's active categories with Code OTH are listed. Airports (AIR),
            // Closed (status 0) and the other company's row stay out.
            long hotels = Db.Insert(category, company, "Hotels", "OTH", 1);
            long shops = Db.Insert(category, company, "Shops", "OTH", 1);
            Db.Insert(category, company, "Airports", "AIR", 1);
            Db.Insert(category, company, "Closed", "OTH", 0);
            Db.Insert(category, other, "Theirs", "OTH", 1);

            var result = service.GetLocationCategory(company.ToString(), "1");

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(new[] { hotels, shops }, result.data.Select(c => (long)c.LocationId_Pk));
            // A company without categories gives 101. This call takes no key.
            Assert.Equal("101", service.GetLocationCategory(Db.NewCompany(out _).ToString(), "1").ResposeCode);
        }

        [Fact]
        public void AddSubLocationStoresThePlaceInTheCompanysCategory()
        {
            int company = Db.NewCompany(out _);
            int other = Db.NewCompany(out _);
            int category = (int)Db.Insert("INSERT INTO Location (CompanyId_Fk, Name, Code) VALUES (@p0, 'Other', 'OTH')", company);
            int theirs = (int)Db.Insert("INSERT INTO Location (CompanyId_Fk, Name, Code) VALUES (@p0, 'Other', 'OTH')", other);
            // PickupNotes is stored as SubLocNotes, and the new row gets Status 1.
            var place = new ShuttleQEntities.Location { LocationId_Fk = category, CompanyId_Fk = company, LocationName = "Pier 9", Code = "P9", Address = "9 Pier Ave", PickupNotes = "North gate", Latitude = "40.7", Longitude = "-74.0" };

            var result = service.AddSubLocation(place);
            // A category of another company gives 108 and a blank name gives 109. The final count
            // of 1 shows that neither refused place was stored.
            var wrongCategory = service.AddSubLocation(new ShuttleQEntities.Location { LocationId_Fk = theirs, CompanyId_Fk = company, LocationName = "Mine" });
            var noName = service.AddSubLocation(new ShuttleQEntities.Location { LocationId_Fk = category, CompanyId_Fk = company, LocationName = " " });

            Assert.Equal("1", result.ResposeCode);
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM SubLocation WHERE LocationId_Fk = @p0 AND CompanyId_Fk = @p1 AND SubLocation = 'Pier 9' AND Address = '9 Pier Ave' AND SubLocNotes = 'North gate' AND Latitude = '40.7' AND Status = 1", category, company));
            Assert.Equal("108", wrongCategory.ResposeCode);
            Assert.Equal("109", noName.ResposeCode);
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM SubLocation WHERE CompanyId_Fk = @p0", company));
        }

        [Fact]
        public void UserOperationsRefuseAWrongKeyOrAnotherCompanysUser()
        {
            int company = Db.NewCompany(out string key);
            int other = Db.NewCompany(out string otherKey);
            int stranger = Db.NewUser(other, "sam", "p");
            int inactive = Db.NewUser(company, "ivy", "p");
            // ivy is inactive but still on shift, so a logout that went through would show in
            // ShiftIn.
            Db.Execute("UPDATE Users SET Status = 0, ShiftIn = 1 WHERE UserId_Pk = @p0", inactive);
            string c = company.ToString(), s = stranger.ToString();

            // The stranger of the other company and the inactive user each give 104. With the
            // other company's key the inactive user gets 103, so the key answer comes before the
            // user answer.
            Assert.Equal("104", service.GetDriverVehicleData(c, "1", "Android", key, s).ResposeCode);
            Assert.Equal("104", service.GetDriverVehicleData(c, "1", "Android", key, inactive.ToString()).ResposeCode);
            Assert.Equal("103", service.GetDriverVehicleData(c, "1", "Android", otherKey, inactive.ToString()).ResposeCode);
            // The same codes hold for the shift update: 104 for the stranger and 103 for the wrong
            // key.
            Assert.Equal("104", service.UpdateShiftInStatus(s, c, "1", "1", "Android", key).ResposeCode);
            Assert.Equal("103", service.UpdateShiftInStatus(inactive.ToString(), c, "0", "0", "Android", otherKey).ResposeCode);
            Assert.Equal("104", service.UpdateDriverVehicle(s, c, "1", "Android", key).ResposeCode);
            Assert.Equal("103", service.UserLogOut(inactive.ToString(), c, "0", "0", "0", "ivy", "", "Android", otherKey).ResposeCode);
            // The refused logout left ShiftIn at 1 and wrote no DriverHistory row.
            Assert.Equal(1L, Count("SELECT ShiftIn FROM Users WHERE UserId_Pk = @p0", inactive));
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM DriverHistory WHERE UserId_Fk = @p0", inactive));
        }
    }
}
