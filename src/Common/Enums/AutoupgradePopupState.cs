/*
 * Autoupgrade popup states: none, or an activated subscription that expired.
 */
namespace Common.Enums
{
    public enum AutoupgradePopupState
    {
        None,
        ActivatedSubscriptionExpired,
    }
}
