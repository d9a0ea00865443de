/*
 * Tests show that two managers opened on one name share the same data. They cover what Open
 * rejects, that Close drops the mapping, the size limit, and that Init clears the data. They also
 * cover how the change flag is set and cleared per instance.
 */
using System;
using System.IO;
using Xunit;

namespace TodayScreenData.Tests
{
    public class TodayScreenDataMgrTests
    {
        static TodayScreenDataMgr Opened(string name)
        {
            TodayScreenDataMgr mgr = new TodayScreenDataMgr();
            mgr.Open(name);
            return mgr;
        }

        static void AssertData(TodayScreenDataMgr mgr, string expectedHtml, int expectedHeight)
        {
            string html = null;
            // Starting at -1 rather than 0 lets an expected height of 0 prove that GetData
            // actually wrote it.
            int height = -1;
            mgr.GetData(ref html, ref height);
            Assert.Equal(expectedHtml, html);
            Assert.Equal(expectedHeight, height);
        }

        [Fact]
        public void OpenRejectsNullAndUnopenableNames()
        {
            Assert.Throws<NullTodayItemNameException>(() => new TodayScreenDataMgr().Open(null));
            TodayScreenDataMgrException e = Assert.Throws<TodayScreenDataMgrException>(() => new TodayScreenDataMgr().Open(""));
            // An empty name gets past the null check but fails when opened, and the message ends
            // with the system error code.
            Assert.EndsWith("Win32 Error Code = 22", e.Message);
        }

        [Fact]
        public void CloseReleasesTheMap()
        {
            TodayScreenDataMgr mgr = Opened("TestClose");
            // While open, the item shows in this process's memory maps as a /dev/shm file named
            // after it. Close must remove that entry.
            Assert.Contains("/dev/shm/TestClose", File.ReadAllText("/proc/self/maps"));
            mgr.Close();
            Assert.DoesNotContain("/dev/shm/TestClose", File.ReadAllText("/proc/self/maps"));
        }

        [Fact]
        public void AnotherInstanceReadsWhatWasSetAndInitClearsIt()
        {
            TodayScreenDataMgr writer = Opened("TestGetData");
            TodayScreenDataMgr reader = Opened("TestGetData");
            writer.Init();
            // A non-ASCII character repeated exactly MaxHtmlCharacters times must be accepted and
            // read back unchanged by the other instance.
            string longest = new string('€', writer.MaxHtmlCharacters);
            writer.SetData(longest, 40);
            AssertData(reader, longest, 40);
            writer.Init();
            AssertData(reader, "", 0);
        }

        [Fact]
        public void SetDataOverTheLimitThrowsAndKeepsTheData()
        {
            TodayScreenDataMgr mgr = Opened("TestLimit");
            mgr.Init();
            mgr.SetData("<b>Sunny</b> 21°", 40);
            // One character over the limit throws OutOfMemoryException, and the next assertion
            // shows the earlier data survives the failed call.
            Assert.Throws<OutOfMemoryException>(() => mgr.SetData(new string('x', mgr.MaxHtmlCharacters + 1), 10));
            AssertData(mgr, "<b>Sunny</b> 21°", 40);
        }

        [Fact]
        public void IsDataChangedSeesOnlyAnotherWritersChange()
        {
            TodayScreenDataMgr writer = Opened("TestChanged");
            TodayScreenDataMgr reader = Opened("TestChanged");
            writer.Init();
            writer.SetData("a", 1);
            Assert.False(writer.IsDataChanged);
            Assert.True(reader.IsDataChanged);
            AssertData(reader, "a", 1);
            Assert.False(reader.IsDataChanged);
            reader.SetData("b", 2);
            Assert.False(reader.IsDataChanged);
            Assert.True(writer.IsDataChanged);
        }
    }
}
