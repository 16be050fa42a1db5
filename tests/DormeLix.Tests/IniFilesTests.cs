/*
 * xUnit tests of IniFiles against the InitFile.ini copied beside the test binaries and against a
 * temporary file. xUnit creates a new instance for each test, so each test gets its own file name,
 * and Dispose removes that file.
 */
using System;
using System.IO;
using System.Linq;
using IniFilesHelp;
using Xunit;

namespace DormeLix.Tests
{
    public class IniFilesTests : IDisposable
    {
        static readonly string shipped = Path.Combine(AppContext.BaseDirectory, "InitFile.ini");
        readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void ShippedFileReadsAsTheWindowReadsIt()
        {
            IniFiles ini = new IniFiles(shipped);
            Assert.True(ini.ExistINIFile());
            // These values must parse as integers, because Convert.ToInt32 throws on "".
            Assert.Equal(0, Convert.ToInt32(ini.IniReadvalue("config", "about")));
            Assert.InRange(Convert.ToInt32(ini.IniReadvalue("config", "language")), 0, 1);
            Assert.NotEqual("", ini.IniReadvalue("info", "companyname"));
            Assert.NotEqual("", ini.IniReadvalue("info", "companyapplab"));
        }

        [Fact]
        public void LanguageRoundTripKeepsEveryOtherLine()
        {
            // The test works on a copy so that the file read by the other test is never changed.
            File.Copy(shipped, path);
            string[] before = File.ReadAllLines(path);
            IniFiles ini = new IniFiles(path);

            ini.IniWritevalue("config", "language", "0");

            Assert.Equal("0", ini.IniReadvalue("config", "language"));
            string[] after = File.ReadAllLines(path);
            // The line count stays the same, which shows that the existing language line was
            // replaced, not added again.
            Assert.Equal(before.Length, after.Length);
            Assert.Equal(before.Where(l => !l.StartsWith("language=")), after.Where(l => !l.StartsWith("language=")));
        }

        [Fact]
        public void MissingFileReadsEmptyAndIsCreatedOnWrite()
        {
            IniFiles ini = new IniFiles(path);
            Assert.False(ini.ExistINIFile());
            Assert.Equal("", ini.IniReadvalue("config", "language"));

            // The first write creates [info]. The second adds [config] at the end. The third must
            // insert at index 2, inside [info] and before "[config]".
            ini.IniWritevalue("info", "companyname", "a");
            ini.IniWritevalue("config", "language", "1");
            ini.IniWritevalue("info", "companyaddres", "b");

            Assert.True(ini.ExistINIFile());
            Assert.Equal("1", ini.IniReadvalue("config", "language"));
            Assert.Equal("b", ini.IniReadvalue("info", "companyaddres"));
            // The key exists only under [info], so this checks that lookups stay inside the
            // section they name.
            Assert.Equal("", ini.IniReadvalue("config", "companyaddres"));
            Assert.Equal("", ini.IniReadvalue("info", "missing"));
        }
    }
}
