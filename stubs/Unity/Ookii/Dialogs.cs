// Stand-in for Ookii.Dialogs (the Ookii dialogs package): the program only imports the namespace.
// A namespace of a referenced assembly is known only through a type in it, hence this empty one.
namespace Ookii.Dialogs
{
    internal static class NamespaceHolder
    {
    }
}
