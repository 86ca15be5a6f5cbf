/*
 * Exercises the model and service types on small fixed inputs. These include the time-of-day test
 * period lookup, the observation JSON uuid, the picture default image, the image storage
 * converter, the database file attribute helper and the users exposed by a role. Each test builds
 * its objects directly, with a fresh XPO Session where a persistent type needs one. Only the
 * directory test touches the disk, and it removes what it creates.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using Xunit;
using Newtonsoft.Json.Linq;
using ZalbeDex.UploadMeterData.Model;
using ZalbeDex.UploadMeterData.Server.Model;
using ZalbeDex.UploadMeterData.Services;
using ZalbeDex.UploadMeterData.Util.Convert;

namespace ZalbeDex.UploadMeterData.Tests
{
    public class ModelTests
    {
        [Fact]
        public void TestPeriodWrapsMidnightAndFallsBackToAllDay()
        {
            var service = new ServerDataService();
            // 23:30 and 01:30 lie on either side of midnight yet map to the same concept, so the
            // lookup has to handle a period whose end is earlier than its start.
            Assert.Equal(1001, service.GetTestPeriod(new TimeSpan(23, 30, 0)).concept.conceptId);
            Assert.Equal(1001, service.GetTestPeriod(new TimeSpan(1, 30, 0)).concept.conceptId);
            // Times outside that period, early morning and afternoon, are expected to land on
            // concept 1009.
            Assert.Equal(1009, service.GetTestPeriod(new TimeSpan(3, 0, 0)).concept.conceptId);
            Assert.Equal(1009, service.GetTestPeriod(new TimeSpan(16, 0, 0)).concept.conceptId);
        }

        [Fact]
        public void ObservationUuidTakesAnyMeterLength()
        {
            // Each meter string has a different length and is serialized with the same timestamp,
            // so the uuid read back from the JSON must still come out.
            var uuids = new[] { "SIM1234", "SN123456789", "GK1234567890123" }.Select(meter => (string)JObject.Parse(JsonConvertUtil.ToJsonString(
                new ObsDetailItem { meter = meter, obsDatetime = "2024-03-15T07:30:00.000Z" }))["uuid"]).ToList();
            // Three distinct uuids show the meter takes part in the uuid whatever its length.
            Assert.Equal(3, uuids.Distinct().Count());
            Assert.EndsWith("-3918030f071e", uuids[1]);
        }

        [Fact]
        public void PictureFallsBackToEmbeddedDefault()
        {
            var image = new Bitmap(3, 2);
            // An assigned image is returned as the same instance, while a picture with no image
            // still yields a non-null default.
            Assert.Same(image, new Picture(new Session()) { Image = image }.GetImage());
            Assert.NotNull(new Picture(new Session()).GetImage());
        }

        [Fact]
        public void ImageConverterRoundTripsImageAndNull()
        {
            var converter = new ImageValueConverter();
            // Storage is a byte array, and reading it back keeps the 7 by 5 size; null maps to
            // null in both directions.
            var bytes = Assert.IsType<byte[]>(converter.ConvertToStorageType(new Bitmap(7, 5)));
            Assert.Equal(new Size(7, 5), Assert.IsAssignableFrom<Image>(converter.ConvertFromStorageType(bytes)).Size);
            Assert.Null(converter.ConvertToStorageType(null));
            Assert.Null(converter.ConvertFromStorageType(null));
        }

        [Fact]
        public void EnsureWriteableClearsOnlyReadOnly()
        {
            // A GUID-named folder under the temp path keeps runs apart; the file sits in root
            // while the helper is handed the sub folder beneath it.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string sub = Directory.CreateDirectory(Path.Combine(root, "sub")).FullName;
            // Mono on Linux keeps no attribute but ReadOnly (Hidden, Archive, System... are dropped) and
            // reports Hidden for a name with a leading dot, so the name carries Hidden there; on
            // Windows the Hidden set below is the one kept.
            string file = Path.Combine(root, ".app.db");
            try
            {
                File.WriteAllText(file, "");
                File.SetAttributes(file, FileAttributes.ReadOnly | FileAttributes.Hidden);
                // Given sub and the bare file name, the helper returns the path of the file one
                // level up in root.
                Assert.Equal(file, DBPathHelper.EnsureWriteable(sub, ".app.db"));
                // Only ReadOnly is cleared; Hidden must survive the call.
                Assert.Equal(FileAttributes.Hidden, File.GetAttributes(file) & (FileAttributes.ReadOnly | FileAttributes.Hidden));
                // A name that exists nowhere gives back null or empty.
                Assert.True(string.IsNullOrEmpty(DBPathHelper.EnsureWriteable(sub, Guid.NewGuid() + ".db")));
            }
            finally
            {
                // Reset before deleting, because the file may still be read-only if an assertion
                // failed first.
                File.SetAttributes(file, FileAttributes.Normal);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void RoleUsersLeaveOutNonPolicyEmployees()
        {
            var role = new EmployeeRole(new Session());
            var user = new PolicyEmployee();
            role.Employees.Add(new Employee(new Session()));
            role.Employees.Add(user);
            // Of the two employees added, only the one implementing IPermissionPolicyUser shows up
            // in Users.
            Assert.Same(user, Assert.Single(((IPermissionPolicyRoleWithUsers)role).Users));
        }

        /// <summary>
        /// Lets the test add an employee that also counts as a policy user.
        /// </summary>
        private class PolicyEmployee : Employee, IPermissionPolicyUser
        {
            public PolicyEmployee() : base(new Session()) { }
        }
    }
}
