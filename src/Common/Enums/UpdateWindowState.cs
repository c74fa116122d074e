/*
 * Update window states; UpdateCommand is disabled while the state is Updating.
 */
namespace Common.Enums
{
    public enum UpdateWindowState
    {
        None,
        New,
        Updating,
        ShiningBranch,
    }
}
