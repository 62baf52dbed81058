/*
 * Checks the file logger, the plain log helpers in Util and the single-instance guard. Each test
 * uses a temporary file or a GUID-based name, so runs do not collide.
 */
using System;
using System.IO;
using Galrivia.EasyTables.Util;
using Xunit;

namespace Galrivia.EasyTables.Tests
{
    public class LoggerAndInstanceTests
    {
        [Fact]
        public void loggerAppendsOneLinePerEvent()
        {
            string file = Path.GetTempFileName();
            LoggerInFile logger = new LoggerInFile(file);
            logger.Info("start", "first");
            logger.Error("load", "second");
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            // Each event becomes one tab-separated line of six fields. The level is in field 1 and
            // the two given texts are in fields 4 and 5.
            string[] fields = lines[1].Split('\t');
            Assert.Equal(6, fields.Length);
            Assert.Equal(new string[] { "Error", "load", "second" }, new string[] { fields[1], fields[4], fields[5] });
            Assert.Equal("Info", lines[0].Split('\t')[1]);

            // A log that cannot be written is silently skipped.
            new LoggerInFile(Path.Combine(file, "no", "log.txt")).Error("x", "y");
        }

        [Fact]
        public void utilLogRoundTrip()
        {
            string file = Path.GetTempFileName();
            Util.Util.toLog("one", file);
            Util.Util.toLog("two", file);
            string[] lines = Util.Util.getLog(file);
            Assert.Equal(2, lines.Length);
            // toLog adds a new line whose last tab-separated field is the given text.
            Assert.EndsWith("\ttwo", lines[1]);
            Assert.Throws<FileNotFoundException>(() => Util.Util.getLog(file + ".missing"));
        }

        [Fact]
        public void singleInstance()
        {
            // The GUID makes the name unused. The first call finds no earlier instance, and the
            // second finds the one just taken. After stopInstance the name is free again.
            string name = "EasyTablesTest" + Guid.NewGuid().ToString("N");
            Assert.False(MmOneInstance.findPrevInstance(name));
            Assert.True(MmOneInstance.findPrevInstance(name));
            MmOneInstance.stopInstance();
            Assert.False(MmOneInstance.findPrevInstance(name));
            MmOneInstance.stopInstance();
        }
    }
}
