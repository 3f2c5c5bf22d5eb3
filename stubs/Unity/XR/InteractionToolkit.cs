// Stand-in for the XR Interaction Toolkit package (UnityEngine.XR.Interaction.Toolkit), written for
// this project's callers: the program only imports the namespace, so it holds a single empty
// component type; no XR interaction happens.
namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRInteractionManager : MonoBehaviour
    {
    }
}
