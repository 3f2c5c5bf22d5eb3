// Stand-in for UnityEngine.Rendering.CommandBuffer (Unity engine): the program imports the
// UnityEngine.Rendering namespace, and this holder is what that namespace holds here.
namespace UnityEngine.Rendering
{
    public class CommandBuffer
    {
        public string name { get; set; }
    }
}
