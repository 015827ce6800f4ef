using System;
using System.Threading.Tasks;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// The link to a runtime instance. The local API (RennoLix.KINGSTAR.Local) speaks the same command
    /// protocol and holds the lifecycle: it starts the runtime when none runs, opens the instance's command
    /// memory, events and mutexes (whose handles this class uses, see the fields in Api.cs), and closes them.
    /// </summary>
    public partial class Api
    {
        private readonly Local.Api.Api link = new Local.Api.Api();

        public KsError Create(int Instance, int IdealProcessor)
        {
            KsError error = link.Create(Instance, IdealProcessor);
            // The user variables of the root level of the instance now linked, which the runtime serves when it has any.
            if (error == KsError.errNoError)
            {
                VarMemory?.Close();
                try
                {
                    VarMemory = RTSharedMemory.OpenExisting("KsUserVariables" + Local.Api.Api.InstanceSuffix(Instance));
                }
                catch (Exception)
                {
                    VarMemory = null;
                }
            }
            return error;
        }

        public Task<KsError> CreateAsync(int Instance, int IdealProcessor)
        {
            return Task.Run(() => Create(Instance, IdealProcessor));
        }

        public KsError Destroy()
        {
            KsError error = link.Destroy();
            Unlink();
            return error;
        }

        public Task<KsError> DestroyAsync()
        {
            return Task.Run(() => Destroy());
        }

        public KsError Unlink()
        {
            VarMemory?.Close();
            VarMemory = null;
            return link.Unlink();
        }

        public KsCommandStatus Start()
        {
            return link.Start();
        }

        public KsCommandStatus StartFromConfiguration(string Configuration)
        {
            return link.StartFromConfiguration(Configuration);
        }

        public KsCommandStatus Stop()
        {
            return link.Stop();
        }

        public KsCommandStatus Restart()
        {
            return link.Restart();
        }

        public KsCommandStatus RequestState(EthercatState State)
        {
            return link.RequestState(State);
        }

        public KsError ConfigureAxis(int Index, AxisDetails Details)
        {
            return link.ConfigureAxis(Index, Details);
        }
    }
}
