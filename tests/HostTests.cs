/*
 * Sends one request to each service through Http, so the services must already be running at the
 * address Http uses. The tests create no rows of their own and pass fixed keys and ids.
 */
using System.Collections.Generic;
using ShuttleQEntities;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One operation of each service, through the started host.
    /// </summary>
    public class HostTests
    {
        [Fact]
        public void GpsServiceAnswersAnEmptyPositionList()
        {
            // An empty position list gives 117 over HTTP, just as it does when the service is
            // called in process.
            var result = Http.Post<GpsListResult>("/gps/GpsManage.svc/GetDriverLatLogList?CompanyId=1&DeviceType=Android&Key=k&UserId=1&DeviceToken=t", new List<GpsList>());

            Assert.Equal("117", result.ResposeCode);
        }

        [Fact]
        public void AssignmentsServiceListsTheVehicleColors()
        {
            // The color list is answered with 1 even with the key k.
            var result = Http.Get<ParkingvechileColors>("/AllAssignments/AllAssignments.svc/GetvehicleColors?key=k");

            Assert.Equal("1", result.ResposeCode);
            Assert.Contains(result.data, c => c.ColorName == "Silver");
        }

        [Fact]
        public void AnUnreadableNumberFailsAloneAndTheHostStaysUp()
        {
            // Send discards the reply without checking its status, so this failing request, with
            // an empty CompanyId, cannot fail the test by itself. The next request must still be
            // answered, which shows the host stayed up.
            Http.Send("/AllAssignments/AllAssignments.svc/GetFromToLocations?CompanyId=&DeviceType=Android&Key=x");

            var result = Http.Get<ParkingvechileColors>("/AllAssignments/AllAssignments.svc/GetvehicleColors?key=x");

            Assert.Equal("1", result.ResposeCode);
        }

        [Fact]
        public void UserAccountServiceRefusesAnUnknownCompanyKey()
        {
            var result = Http.Get<UserAccountResult>("/UserAccount/UserAccount.svc/UserLogin?UserName=ann&Password=secret&Longitude=0&Latitude=0&DeviceType=Android&Key=no-such-key&DeviceToken=");

            Assert.Equal("103", result.ResposeCode);
        }
    }
}
