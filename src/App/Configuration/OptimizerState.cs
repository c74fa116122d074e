/*
 * Defines ordered optimizer levels from Idle up to Maximum; the int values let levels be compared
 * numerically.
 */
namespace App.Configuration
{
    public enum OptimizerState : int
    {
        Idle               = 0,
        Low                    = 1,
        Normal                  = 2,
        Elevated                   = 3,
        High                   = 4,
		Critical                   = 5,
		Maximum                   = 6,
    }
}
