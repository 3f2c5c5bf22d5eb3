// Stand-in for UnityEngine.Vector2Int (Unity engine), written for this project's callers.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// The opt-in JSON attributes are not on the engine's Vector2Int, so here Newtonsoft writes
    /// only x and y.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct Vector2Int : IEquatable<Vector2Int>
    {
        [JsonProperty] public int x;
        [JsonProperty] public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static bool operator ==(Vector2Int a, Vector2Int b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2Int a, Vector2Int b) => !(a == b);

        public bool Equals(Vector2Int other) => this == other;
        public override bool Equals(object obj) => obj is Vector2Int other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => "(" + x + ", " + y + ")";
    }
}
