/*
 * Describes one mounting height as a value, a category and a display label, and tells whether the
 * category counts as a handicap height.
 */
using System;

[Serializable]
public class OffsetHeight
{
    [Serializable]
    public enum HeightName
    {   
        Undefined,
        Standard,
        Handicap,
        Child,
        MountTop,
        MountUnder,
        MountCountertop,
        OBCHeight,
        ADAHeight,
        NBCHeight,
        /// <summary>
        /// None shares value 0 with Undefined, so the two names compare equal.
        /// </summary>
        None = Undefined,
    };

    // Public Variables
    public HeightName heightName;
    public float heightValue;
    public string heightLabel;
    

    public OffsetHeight(float value, HeightName name, string label)
    {
        heightValue = value;
        heightName = name;
        heightLabel = label; 
    }

    /// <summary>
    /// Returns true for Handicap, OBCHeight, ADAHeight and NBCHeight; any other category, Undefined
    /// included, gives false.
    /// </summary>
    public bool IsHandicapHeight()
    {
        switch (heightName)
        {
            case HeightName.Handicap:
            case HeightName.OBCHeight:
            case HeightName.ADAHeight:
            case HeightName.NBCHeight:
                return true;
            default:
                return false;
        }
    }
}
