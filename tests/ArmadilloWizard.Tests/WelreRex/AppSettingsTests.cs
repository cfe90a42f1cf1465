/*
 * Tests cover the XML settings store through a subclass that redirects its file to a new temporary
 * path for each test. They check a save and load round trip over many value types. They also check
 * that hand-written files with an unknown type or an unparsable value lose only that one setting.
 */
using System;
using System.Drawing;
using System.IO;
using WelreRex.AppSettings;
using Xunit;

namespace ArmadilloWizard.Tests.WelreRex
{
    public class AppSettingsTests : IDisposable
    {
        // The base constructor calls _ConstructPaths before any field of the subclass is set, so
        // the path comes from a static. The tests of one class run one at a time.
        private static string _path;

        private class TempSettings : AppSettings
        {
            protected override void _ConstructPaths()
            {
                // Setting both protected fields points the base class's load and save at the test
                // file.
                _appSettingsFilePath = _path;
                _appSettingsFileInfo = new FileInfo(_path);
            }
        }

        public AppSettingsTests()
        {
            // xUnit creates a new class instance for each test, so every test gets its own file
            // name before any TempSettings is built.
            _path = Path.Combine(Path.GetTempPath(), "welrerex-settings-" + Guid.NewGuid().ToString("N") + ".xml");
        }

        public void Dispose()
        {
            // File.Delete does not throw when the file was never written.
            File.Delete(_path);
        }

        [Fact]
        public void SaveThenLoadKeepsValuesAndTypes()
        {
            TempSettings s = new TempSettings();
            s["str"] = "hello";
            s["flag"] = true;
            s["int"] = 42;
            // 5000000000 does not fit in an Int32, so it checks that a long stays a long. The
            // small 7L below checks that a long is not narrowed either.
            s["big"] = 5000000000L;
            s["long"] = 7L;
            s["short"] = (short)-3;
            s["dbl"] = 1.5;
            s["flt"] = 2.5f;
            s["dec"] = 3.25m;
            s["when"] = new DateTime(2020, 1, 2, 3, 4, 5);
            s["named"] = Color.Red;
            s["argb"] = Color.FromArgb(128, 16, 32, 48);
            s["point"] = new Point(3, 4);
            // A null value is not stored: Contains is false after loading, and only 14 of the 15
            // keys count.
            s["nothing"] = null;
            s["last"] = "kept";
            s.Save();

            TempSettings r = new TempSettings();
            // Load returns true only when it has read a file. Without a file it returns false, as
            // the next test shows.
            Assert.True(r.Load());
            Assert.Equal("hello", r["str"]);
            Assert.Equal(true, r["flag"]);
            Assert.Equal(42, r["int"]);
            Assert.Equal(5000000000L, r["big"]);
            Assert.Equal(7L, r["long"]);
            Assert.Equal((short)-3, r["short"]);
            Assert.Equal(1.5, r["dbl"]);
            Assert.Equal(2.5f, r["flt"]);
            Assert.Equal(3.25m, r["dec"]);
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), r["when"]);
            // A named colour comes back under its name.
            Assert.Equal("Red", ((Color)r["named"]).Name);
            // The alpha of 128 comes back as 255, so only the red, green and blue parts survive.
            // ToArgb compares the raw value, not the name.
            Assert.Equal(Color.FromArgb(255, 16, 32, 48).ToArgb(), ((Color)r["argb"]).ToArgb());
            Assert.Equal(new Point(3, 4), r["point"]);
            Assert.False(r.Contains("nothing"));
            Assert.Equal("kept", r["last"]);
            Assert.Equal(14, r.Count);
        }

        [Fact]
        public void UnknownTypeSkipsOnlyItsOwnSetting()
        {
            TempSettings s = new TempSettings();
            // With no file yet, the store is empty and reading an absent key returns null rather
            // than throwing.
            Assert.False(s.Load());
            Assert.Equal(0, s.Count);
            Assert.Null(s["missing"]);

            // The file has an unexpected extra element, and an unknown type sits between two known
            // settings. The setting after the unknown one still loads.
            File.WriteAllText(_path,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><AppSettings><Version>1</Version><Extra>x</Extra><Values>" +
                "<Setting Key=\"a\" Type=\"System.Int32\">1</Setting>" +
                "<Setting Key=\"host\" Type=\"Host.Settings.Thing\"><Thing><X>1</X></Thing></Setting>" +
                "<Setting Key=\"b\" Type=\"System.String\">after</Setting>" +
                "</Values></AppSettings>");
            Assert.True(s.Load());
            Assert.Equal(1, s["a"]);
            Assert.False(s.Contains("host"));
            Assert.Equal("after", s["b"]);
        }

        [Fact]
        public void SettingThatFailsToParseSkipsOnlyItself()
        {
            // A Point whose X is not a number and a Color string that cannot be parsed are both
            // dropped. A Count of 2 shows that nothing else was lost.
            File.WriteAllText(_path,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><AppSettings><Version>1</Version><Values>" +
                "<Setting Key=\"pt\" Type=\"System.Drawing.Point\"><Point><X>abc</X><Y>1</Y></Point></Setting>" +
                "<Setting Key=\"a\" Type=\"System.Int32\">1</Setting>" +
                "<Setting Key=\"c\" Type=\"System.Drawing.Color\">#zz</Setting>" +
                "<Setting Key=\"b\" Type=\"System.String\">after</Setting>" +
                "</Values></AppSettings>");
            TempSettings s = new TempSettings();
            Assert.True(s.Load());
            Assert.Equal(1, s["a"]);
            Assert.Equal("after", s["b"]);
            Assert.Equal(2, s.Count);
        }
    }
}
