using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One wall of the live room: its point and, in parallel lists, its height divisions and decor.
/// Built from the saved form (WallPropertiesJson), with its own copies of the lists.
/// </summary>
[Serializable]
public class WallProperties
{
    public Vector3 wallPoints;
    public List<float> division;
    public List<Color> divisionColor;
    public List<int> divisionMatIds;
    public List<string> wallDecorTypes;
    public List<Vector3> wallDecorLocalPos;

    public WallProperties(DORRATEC.WallPropertiesJson json)
    {
        wallPoints = json.wallPoints;
        division = new List<float>(json.division);
        divisionColor = new List<Color>(json.divisionColor);
        divisionMatIds = new List<int>(json.divisionMatIds);
        wallDecorTypes = new List<string>(json.wallDecorTypes);
        wallDecorLocalPos = new List<Vector3>(json.wallDecorLocalPos);
    }
}
