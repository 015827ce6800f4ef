/*
 * Walks the runtime's user-variable folders recursively into a tree of UserVariableInfo, then
 * keeps a cached copy by polling. A single polling loop re-reads the whole tree once a second and
 * replaces the cache only when the new tree differs. Each change is announced through the MVVM
 * Light messenger. The loop runs until StopUpdatingCache clears the shared flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// The runtime's user variables as a tree.
    /// </summary>
    public interface IUserVariables
    {
        IEnumerable<UserVariableInfo> UserVariablesCache { get; }
        IEnumerable<UserVariableInfo> GetUserVariables();
        void UpdateCacheContinuously();
        void StopUpdatingCache();
    }

    /// <summary>
    /// Reads the user variables from the runtime, folder by folder. The cache is read again every
    /// UPDATE_CACHE_INTERVAL_IN_MS while it is kept up to date, and a change is announced with a
    /// UserVariablesChangedMessage.
    /// </summary>
    public class UserVariables : IUserVariables
    {
        public const int UPDATE_CACHE_INTERVAL_IN_MS = 1000;

        private readonly IApi _api;
        private bool _isUpdating;

        public UserVariables(IApi api)
        {
            _api = api;
        }

        /// <summary>
        /// Starts empty, so the first poll that finds any variables counts as a change and sends
        /// the message.
        /// </summary>
        public IEnumerable<UserVariableInfo> UserVariablesCache { get; private set; } = new List<UserVariableInfo>();

        /// <summary>
        /// An empty tree when the runtime cannot list them.
        /// </summary>
        public IEnumerable<UserVariableInfo> GetUserVariables()
        {
            return readFolder(null, new List<UserVariableInfo>());
        }

        private List<UserVariableInfo> readFolder(UserVariableInfo folder, List<UserVariableInfo> upperDirectories)
        {
            var result = new List<UserVariableInfo>();
            // A null folder lists the root, which is how GetUserVariables starts the walk.
            var variables = _api.GetVariables(folder?.CreateUserVariable());
            // A folder that cannot be listed comes back empty and does not stop its siblings from
            // being read.
            if (variables.ErrorId != KsError.errNoError || variables.Value == null)
            {
                return result;
            }
            foreach (var variable in variables.Value)
            {
                var info = new UserVariableInfo(variable.Id, variable.Name, variable.Type);
                // Each entry holds its chain of parent folders, root first: a variable in folder B
                // inside folder A gets [A, B].
                info.UpperDirectories.AddRange(upperDirectories);
                if (variable.Type == KsLogDataType.logDirectory)
                {
                    // The child list is a new copy that ends with this folder, so siblings never
                    // share or extend each other's chain.
                    info.Variables.AddRange(readFolder(info, upperDirectories.Concat(new[] { info }).ToList()));
                }
                result.Add(info);
            }
            return result;
        }

        public async void UpdateCacheContinuously()
        {
            // Stops a second call from starting another loop while one is already running.
            if (_isUpdating)
            {
                return;
            }
            _isUpdating = true;
            while (_isUpdating)
            {
                var variables = GetUserVariables();
                if (!isSameTree(variables, UserVariablesCache))
                {
                    UserVariablesCache = variables;
                    Messenger.Default.Send(new UserVariablesChangedMessage());
                }
                // The delay is awaited, so the calling thread is not blocked between reads.
                await Task.Delay(UPDATE_CACHE_INTERVAL_IN_MS);
            }
        }

        public void StopUpdatingCache()
        {
            // The running loop checks the flag only after its current delay, so it may read the
            // tree once more before it ends.
            _isUpdating = false;
        }

        private static bool isSameTree(IEnumerable<UserVariableInfo> a, IEnumerable<UserVariableInfo> b)
        {
            // The two flattened sequences are compared element by element in order, on id, name,
            // type and child count. A reordering therefore counts as a change, while a changed
            // value does not.
            return a.FlattenVariables().Select(d => (d.Id, d.Name, d.Type, d.Variables.Count))
                .SequenceEqual(b.FlattenVariables().Select(d => (d.Id, d.Name, d.Type, d.Variables.Count)));
        }
    }
}
