/*
 * Interface exposing HTML text and a height for the Today screen.
 */
namespace TodayScreenData
{
    public interface ITodayScreenDataProvider
    {
        string Html { get; }
        int Height { get; }
    }
}
