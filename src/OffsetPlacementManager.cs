/*
 * Builds a new list of three sample heights on each call, with each value offset by a static
 * counter.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class OffsetPlacementManager
{
    static float seed = 0;

    public static List<OffsetHeight> MakeTestAccHeights() 
    {
        List<OffsetHeight> testHeights = new List<OffsetHeight>();
        testHeights.Add(new OffsetHeight(seed + 10, OffsetHeight.HeightName.Standard, "10"));
        testHeights.Add(new OffsetHeight(seed + 20, OffsetHeight.HeightName.Handicap, "20"));
        testHeights.Add(new OffsetHeight(seed + 15, OffsetHeight.HeightName.Child, "15"));
        // The counter grows by one per call, so a second call gives 11, 21 and 16, while the
        // labels stay "10", "20" and "15".
        seed++;
        return testHeights;
    }

}
