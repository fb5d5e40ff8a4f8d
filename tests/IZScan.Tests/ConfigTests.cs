/*
 * Tests the static Config store on temporary INI files: loading, defaults, millimetre-to-step
 * conversion, single-setting access, save and reload, and the firmware speed cap. Each test loads
 * its own file first because Config holds one shared state.
 */
using System;
using System.IO;
using Xunit;

namespace IZScan
{
    public class ConfigTests
    {
        /// <summary>
        /// Gives a fresh temp path per call; with null content no file is written, so the path
        /// stands for a missing settings file.
        /// </summary>
        private static string NewFile(string content)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ini");
            if (content != null)
                File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void LoadFileReadsKeysCaseInsensitiveAndCapsLengths()
        {
            // Section and key names differ in case from the saved form yet are read; ScanLength
            // 2500 comes back as Constants.MaxLengthTrack while TrackLength 1500 passes unchanged.
            Config.LoadFile(NewFile("[general]\r\ncom=com3\r\nSCANSPEED=500\r\nReturnSpeed=600\r\nScanLength=2500\r\nTrackLength=1500\r\n"
                + "Repeat=1\r\nRepeatNumber=5\r\nRepeatTimeout=30\r\nPrescan=1\r\nPrescanLength=40\r\nPrescanSpeed=300\r\nPrescanDelay=50\r\n"));

            Assert.Equal("COM3", Config.COM);
            Assert.Equal(500, Config.ScanSpeed);
            Assert.Equal(600, Config.ReturnSpeed);
            Assert.Equal(Constants.MaxLengthTrack, Config.ScanLength_mm);
            Assert.Equal(1500, Config.TrackLength_mm);
            Assert.True(Config.Repeat);
            Assert.Equal(5, Config.RepeatNumber);
            Assert.Equal(30, Config.RepeatTimeout);
            Assert.True(Config.Prescan);
            Assert.Equal(40, Config.PrescanLength_mm);
            Assert.Equal(300, Config.PrescanSpeed);
            Assert.Equal(50, Config.PrescanDelay);
        }

        [Fact]
        public void MissingFileOrKeysGiveDefaults()
        {
            Constants c = new Constants();
            Config.LoadFile(NewFile(null));
            Assert.Equal(c.strCom, Config.COM);
            Assert.Equal(c.lScanSpeed, Config.ScanSpeed);
            Assert.Equal(c.lScanLength, Config.ScanLength_mm);
            Assert.Equal(c.bPrescan, Config.Prescan);

            // Only COM and Repeat are given, so every other setting must fall back to its default.
            Config.LoadFile(NewFile("[GENERAL]\r\nCOM=COM7\r\nRepeat=0\r\n"));
            Assert.Equal("COM7", Config.COM);
            Assert.Equal(c.lReturnSpeed, Config.ReturnSpeed);
            Assert.Equal(c.lTrackLength, Config.TrackLength_mm);
            Assert.Equal(c.iRepeatNumber, Config.RepeatNumber);
            Assert.Equal(c.iRepeatTimeout, Config.RepeatTimeout);
            Assert.Equal(c.lPrescanLength, Config.PrescanLength_mm);
            Assert.Equal(c.lPrescanSpeed, Config.PrescanSpeed);
            Assert.Equal(c.lPrescanDelay, Config.PrescanDelay);
        }

        [Fact]
        public void LengthsConvertToSteps()
        {
            // The three asserts agree on 10000 steps per 63 mm, about 158.73 per mm; 1000 mm gives
            // 158730.16, which ends as 158730.
            Config.LoadFile(NewFile("[GENERAL]\r\nScanLength=63\r\nTrackLength=1000\r\nPrescanLength=126\r\n"));
            Assert.Equal(10000, Config.ScanLength_steps);
            Assert.Equal(158730, Config.TrackLength_steps);
            Assert.Equal(20000, Config.PrescanLength_steps);
        }

        [Fact]
        public void GetSettingAddsMissingKeysAndDeleteSettingRemovesThem()
        {
            Config.LoadFile(NewFile("[Motor]\r\nSteps=abc\r\n"));

            // The unparsable abc yields 0, not the default 5, for int and long alike.
            Assert.Equal(0, Config.GetSetting("motor", "steps", 5));
            Assert.Equal(0L, Config.GetSetting("Motor", "Steps", 5L));
            Assert.Equal("x", Config.GetSetting("Motor", "Name", "x"));
            // The first call stored Name=x, so a second default y is ignored.
            Assert.Equal("x", Config.GetSetting("Motor", "Name", "y"));
            Assert.Equal(7L, Config.GetSetting("Motor", "Count", 7L));
            // The long default 7 written for Count is then read by the int overload.
            Assert.Equal(7, Config.GetSetting("Motor", "Count", 9));
            Assert.True(Config.GetSetting("Motor", "Flag", true));
            Assert.True(Config.GetSetting("Motor", "Flag", true));

            Config.AddSetting("Motor", "Name", "z");
            Assert.Equal("z", Config.GetSetting("Motor", "Name", "y"));
            // After AddSetting replaced the value and DeleteSetting removed the key, the default
            // shows again.
            Config.DeleteSetting("Motor", "Name");
            Assert.Equal("y", Config.GetSetting("Motor", "Name", "y"));
        }

        [Fact]
        public void SaveFileWritesEveryKeyAndReloadsTheSame()
        {
            // The file does not exist yet; SaveFile writes to the path given to the last LoadFile.
            string path = NewFile(null);
            Config.LoadFile(path);
            Config.COM = "COM4";
            Config.ScanSpeed = 400;
            Config.ReturnSpeed = 450;
            Config.ScanLength_mm = 1200;
            Config.TrackLength_mm = 1800;
            Config.Repeat = true;
            Config.RepeatNumber = 3;
            Config.RepeatTimeout = 15;
            Config.Prescan = true;
            Config.PrescanLength_mm = 25;
            Config.PrescanSpeed = 350;
            Config.PrescanDelay = 70;
            Config.SaveFile();
            string saved = File.ReadAllText(path);

            // Loading another file first clears the values set above, so the reload must read them
            // from disk.
            Config.LoadFile(NewFile(null));
            Config.LoadFile(path);
            Config.SaveFile();

            // The saved form is fixed: a GENERAL section header, keys in this order, CRLF line
            // ends and true written as 1.
            Assert.Equal("[GENERAL]\r\nCOM=COM4\r\nScanSpeed=400\r\nReturnSpeed=450\r\nScanLength=1200\r\nTrackLength=1800\r\n"
                + "Repeat=1\r\nRepeatNumber=3\r\nRepeatTimeout=15\r\nPrescan=1\r\nPrescanLength=25\r\nPrescanSpeed=350\r\nPrescanDelay=70\r\n", saved);
            Assert.Equal(saved, File.ReadAllText(path));
        }

        [Fact]
        public void FirmwareTwoLimitsSpeedsTo200()
        {
            Config.LoadFile(NewFile(null));
            try
            {
                Config.FirmwareVersion = 1.0;
                Config.ScanSpeed = 500;
                Config.ReturnSpeed = 600;
                Config.PrescanSpeed = 700;
                Assert.Equal(500, Config.ScanSpeed);

                // Switching to 2.0 caps the speeds already set, later setters are capped too, and
                // values below 200 pass.
                Config.FirmwareVersion = 2.0;
                Assert.Equal(200, Config.ScanSpeed);
                Assert.Equal(200, Config.ReturnSpeed);
                Assert.Equal(200, Config.PrescanSpeed);
                Config.PrescanSpeed = 300;
                Assert.Equal(200, Config.PrescanSpeed);
                Config.ScanSpeed = 150;
                Assert.Equal(150, Config.ScanSpeed);
            }
            finally
            {
                // Config is static, so the version is reset for the other tests.
                Config.FirmwareVersion = 1.0;
            }
        }
    }
}
