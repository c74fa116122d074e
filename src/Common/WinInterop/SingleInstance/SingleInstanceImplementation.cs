/*
 * Chooses whether the first instance hosts a WCF service or nothing.
 */
namespace Common.WinInterop.SingleInstance
{
    public enum SingleInstanceImplementation
    {
        None,
        Wcf,
    }
}
