using System.ServiceModel;

namespace GardeVia.Core.UI
{
    // Used to communicate between processes that are executing
    // as part of a single- instance approach.
    [ServiceContract]
    interface IPriorApplicationInstance
    {
        /// <summary>
        /// Receives the command-line arguments of a later launch so the running instance can act on
        /// them.
        /// </summary>
        [OperationContract]
        void SignalStartupNextInstance(string[] args);
    }
}
