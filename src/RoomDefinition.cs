/*
 * Serializable value type holding a room's layout settings: its walls, ceiling color, ceiling and
 * floor materials with their ids, wall thickness, ceiling height and snapping value, plus a name,
 * an id and an optional icon sprite. One constructor builds it from separate values, and two copy
 * another RoomDefinition, each giving the copy a list of its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public struct RoomDefinition
{
    public string roomName;
    public string roomId;
    public Sprite icon;
    /// <summary>
    /// Assigning the struct copies only this reference, so both copies share one list; only the
    /// copy constructors allocate a new list.
    /// </summary>
    public List<WallProperties> wallProperties;
    public Color ceilingColor;
    public MaterialTileObject ceilingMat;
    public int ceilingMatId;
    public MaterialTileObject floorMat;
    public int floorMatId;
    public float wallThickness;
    public float ceilingHeight;
    public float snappingValue;


    // Constructor to initialize properties
    public RoomDefinition(string roomName, List<WallProperties> wallProperties, string roomId, Color ceilingColor, MaterialTileObject ceilingMat, int ceilingMatId, MaterialTileObject floorMat, int floorMatId, float wallThickness, float ceilingHeight, float snappingValue, Sprite icon=null)
    {
        this.roomName = roomName;
        this.icon = icon;
        this.wallProperties = wallProperties;
        this.roomId = roomId;
        this.ceilingColor = ceilingColor;
        this.ceilingMat = ceilingMat;
        this.ceilingMatId = ceilingMatId;
        this.floorMat = floorMat;
        this.floorMatId = floorMatId;
        this.wallThickness = wallThickness;
        this.ceilingHeight = ceilingHeight;
        this.snappingValue = snappingValue;
        
    }
   /// <summary>
   /// Copies every field except the icon, which is left null, and puts the walls into a new list,
   /// so adding or removing walls on the copy leaves the source's list unchanged; a null wall list
   /// makes the List constructor throw ArgumentNullException.
   /// </summary>
   public  RoomDefinition(RoomDefinition room)
        {
        this.roomName = room.roomName;
        this.icon = null;
        this.wallProperties = new List<WallProperties>(room.wallProperties);
        this.roomId = room.roomId;
        this.ceilingColor = room.ceilingColor;
        this.ceilingMat = room.ceilingMat;
        this.ceilingMatId = room.ceilingMatId;
        this.floorMat = room.floorMat;
        this.floorMatId = room.floorMatId;
        this.wallThickness = room.wallThickness;
        this.ceilingHeight = room.ceilingHeight;
        this.snappingValue = room.snappingValue;  
        }

   /// <summary>
   /// Same copy as the constructor above, but sets the given icon instead of null.
   /// </summary>
   public RoomDefinition(RoomDefinition room, Sprite icon) {
        this.roomName = room.roomName;
        this.icon = icon;
        this.wallProperties = new List<WallProperties>(room.wallProperties);
        this.roomId = room.roomId;
        this.ceilingColor = room.ceilingColor;
        this.ceilingMat = room.ceilingMat;
        this.ceilingMatId = room.ceilingMatId;
        this.floorMat = room.floorMat;
        this.floorMatId = room.floorMatId;
        this.wallThickness = room.wallThickness;
        this.ceilingHeight = room.ceilingHeight;
        this.snappingValue = room.snappingValue;
    }

}
