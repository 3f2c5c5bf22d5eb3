// Stand-in for UnityEngine.SceneManagement (Unity engine): the program only imports the namespace.
// A namespace of a referenced assembly is known only through a type in it, hence this empty one.
namespace UnityEngine.SceneManagement
{
    internal static class NamespaceHolder
    {
    }
}
