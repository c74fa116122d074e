/*
 * WCF contract and service object that pass arguments sent by another process on to the program's
 * OnExternalArgumentsArrived.
 */
using System.ServiceModel;

namespace Common.WinInterop.SingleInstance
{
    [ServiceContract]
    public interface ISingleInstanceService
    {
        [OperationContract]
        void PassArguments(string[] args);
    }

    /// <summary>
    /// InstanceContextMode.Single makes every call use this one object, which ServiceHost requires
    /// when it is given an existing instance.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal class SingleInstanceService : ISingleInstanceService
    {
        private readonly SingleInstanceProgramBase program;

        public SingleInstanceService(SingleInstanceProgramBase program)
        {
            this.program = program;
        }

        public void PassArguments(string[] args)
        {
            this.program.OnExternalArgumentsArrived(args);
        }
    }
}
