/*
 * Checks the EvtaTec map helpers. It covers conversion between decimal degrees and the
 * degrees-and-minutes encoding, and the degrees-minutes-seconds text form. It also checks compass
 * bearing, nearest point, race mile and ordering on a course, and a save-and-load round trip of
 * map info through an XML file in a temporary directory.
 */
using System;
using System.Globalization;
using System.IO;
using EvtaTec;
using Xunit;

namespace ArmadilloWizard.Tests.EvtaTec
{
    public class MapToolsTests
    {
        [Fact]
        public void EncodedDegreesConvertBothWays()
        {
            Latitude lat = new Latitude();
            // 4807.038 is 48 degrees and 7.038 minutes: 48 + 7.038 / 60 = 48.1173.
            lat.LatEnc = 4807.038;
            Assert.Equal(48.1173, lat.Lat, 9);
            // 0.5166666667 of a degree is 31 minutes, so 11.5166666667 encodes as 11 * 100 + 31 =
            // 1131.0.
            Assert.Equal(1131.0, new Longitude(11.5166666667).LonEnc, 6);
            Assert.Equal(-4807.038, new Latitude(-48.1173).LatEnc, 6);          // south and west: the mirror
            Assert.Equal(-1131.0, new Longitude(-11.5166666667).LonEnc, 6);
            Longitude lon = new Longitude();
            lon.LonEnc = -1131.0;
            Assert.Equal(-11.5166666667, lon.Lon, 9);
        }

        /// <summary>
        /// Worked case: 0.1173 degree is 7.038 minutes, giving 7', and 0.038 minute is 2.28''.
        /// Negative values print their absolute value followed by S, or W for longitude.
        /// </summary>
        [Theory]
        [InlineData(48.9, "48 54' 0.00''N")]
        [InlineData(-48.1173, "48 7' 2.28''S")]
        [InlineData(0.5, "0 30' 0.00''N")]
        public void LatitudeToStringShowsDegreesMinutesSeconds(double value, string expected)
        {
            // ToString formats the seconds with the current culture's decimal separator, so the
            // expected text is adapted to the running culture.
            expected = expected.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
            Assert.Equal(expected, new Latitude(value).ToString());
            Assert.Equal(expected.Replace("N", "E").Replace("S", "W"), new Longitude(value).ToString());
        }

        [Theory]
        [InlineData(0, 0, 1, 0, 90.0)]
        [InlineData(0, 0, 0, 1, 0.0)]
        [InlineData(0, 0, -1, 0, 270.0)]
        [InlineData(0, 0, 0, -1, 180.0)]
        public void BearingIsMeasuredClockwiseFromNorth(double lon1, double lat1, double lon2, double lat2, double expected)
        {
            // Arguments are longitude before latitude. Due west gives 270, not -90.
            Assert.Equal(expected, MapTools.getBearingDegrees(lon1, lat1, lon2, lat2), 6);
        }

        [Fact]
        public void CourseMarkersGiveNearestPointRaceMileAndOrder()
        {
            mapCourseCollection course = new mapCourseCollection();
            // An empty course has no nearest point and reports -1.
            Assert.Equal(-1, course.FindNearestPoint(51.0, -114.0));
            course.AddPoints(new[] {
                new mapCoursePoint { index = 2, Latitude = 51.2, Longitude = -114.0, Mile = 10 },
                new mapCoursePoint { index = 0, Latitude = 51.0, Longitude = -114.0, Mile = 0 },
                new mapCoursePoint { index = 1, Latitude = 51.02, Longitude = -114.0, Mile = 2.5 } });
            // The closest point is the one at 51.02; the expected 2 matches its position in the
            // added array, not its index field of 1.
            Assert.Equal(2, course.FindNearestPoint(51.021, -114.0));

            mapNode near = new mapNode { Latitude = 51.021, Longitude = -114.0 };
            near.CalculateRaceMile(course);
            Assert.Equal(2, near.RaceMile);
            mapNode far = new mapNode { Latitude = 52.0, Longitude = -114.0 };
            far.CalculateRaceMile(course);
            // 52.0 is 0.8 degree beyond the last course point, and that node gets no race mile.
            Assert.Equal(-1, far.RaceMile);

            // Sort orders the points by their index field, not by insertion order.
            course.Sort();
            Assert.Equal(new uint[] { 0, 1, 2 }, new[] { course[0].index, course[1].index, course[2].index });
        }

        [Fact]
        public void MapInfoRoundTripsThroughXml()
        {
            string dir = Path.Combine(Path.GetTempPath(), "evtatec_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            try
            {
                mapInfo info = new mapInfo();
                // The ampersand must survive being written to XML and read back.
                info.MapName = "Course & Run";
                info.MapPath = dir;
                info.SaveMapInfoFile();

                mapInfo back = new mapInfo();
                // A null file name loads what SaveMapInfoFile wrote in that directory; naming a
                // file that does not exist makes the load return false.
                Assert.True(back.LoadMapInfoFile(dir, null));
                Assert.Equal("Course & Run", back.MapName);
                Assert.Equal(dir, back.MapPath);
                Assert.False(new mapInfo().LoadMapInfoFile(dir, "missing.xml"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
