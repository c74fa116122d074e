/*
 * License kinds; None is the default value and counts as activation failure.
 */
namespace Common.Enums
{
    public enum LicenseType
    {
        None,
        Paid,
        Subscription,
    }
}
