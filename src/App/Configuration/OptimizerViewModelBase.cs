/*
 * Empty abstract base that gives view models property change notification.
 */
using Common.Core;

namespace App.Configuration
{
    public abstract class OptimizerViewModelBase : ObservableObject
    {
    }
}
