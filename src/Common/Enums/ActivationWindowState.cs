/*
 * Activation window states; ActivateCommand can run only in Enabled.
 */
namespace Common.Enums
{
    public enum ActivationWindowState
    {
        Enabled,
        Done,
    }
}
