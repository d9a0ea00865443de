/*
 * Writes HTML and a height from the command line into a named item through one manager, then reads
 * them back through a second manager opened on the same name. It prints the reader's change flag
 * before and after the read.
 */
using System;
using TodayScreenData;

namespace TodayScreenDataExample
{
    record ArgumentsProvider(string Html, int Height) : ITodayScreenDataProvider;

    static class Program
    {
        // Usage: dotnet run --project example -- ITEM HTML HEIGHT
        static void Main(string[] args)
        {
            ITodayScreenDataProvider provider = new ArgumentsProvider(args[1], int.Parse(args[2]));
            TodayScreenDataMgr writer = new TodayScreenDataMgr();
            TodayScreenDataMgr reader = new TodayScreenDataMgr();
            writer.Open(args[0]);
            reader.Open(args[0]);
            writer.Init();
            writer.SetData(provider.Html, provider.Height);
            // The reader did not write, so this prints True here; after GetData below the same
            // flag prints False.
            Console.WriteLine(reader.IsDataChanged);
            string html = null;
            int height = 0;
            reader.GetData(ref html, ref height);
            Console.WriteLine(html + " " + height);
            Console.WriteLine(reader.IsDataChanged);
            reader.Close();
            writer.Close();
        }
    }
}
