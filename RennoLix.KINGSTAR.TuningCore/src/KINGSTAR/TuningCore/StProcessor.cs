/*
 * Runs the reading and writing of the main, axis and cam table scripts. ReadStScripts reads the
 * main, axis and cam scripts in that order, reading the project version before each of the first
 * two. Flags are set while the main or axis script is read, and each write method returns without
 * doing anything while either flag is set. Only the cam table read is outside the flags, so writes
 * requested during it still run. After every write that runs, the version info is written.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public class StProcessor : IStProcessor
    {
        private readonly ILogicLabProjectVersion _logicLabProjectVersion;
        private readonly IAxisScript _axisScript;
        private readonly IMainScript _mainScript;
        private readonly ICamScript _camScript;

        private bool _isReadingMain;
        private bool _isReadingAxes;


        public StProcessor(ILogicLabProjectVersion logicLabProjectVersion, IAxisScript axisScript, IMainScript mainScript, ICamScript camScript)
        {
            _logicLabProjectVersion = logicLabProjectVersion;
            _axisScript = axisScript;
            _mainScript = mainScript;
            _camScript = camScript;
        }


        public void ReadStScripts()
        {
            _isReadingMain = true;
            // The finally blocks clear the flags even when a read throws, so later writes are not
            // blocked.
            try
            {
                var version = _logicLabProjectVersion.ReadProjectVersion();
                _mainScript.ReadKsMain(version);
            }
            finally
            {
                _isReadingMain = false;
            }

            _isReadingAxes = true;
            try
            {
                _axisScript.ReadKsAxes(_logicLabProjectVersion.ReadProjectVersion());
            }
            finally
            {
                _isReadingAxes = false;
            }

            _camScript.ReadKsCamTables();
        }


        public void WriteKsAxes()
        {
            if (isReading())
                return;

            _axisScript.WriteKsAxes();
            _logicLabProjectVersion.WriteVersionInfo();
        }

        public void WriteKsCamTables()
        {
            if (isReading())
                return;

            _camScript.WriteKsCamTables();
            _logicLabProjectVersion.WriteVersionInfo();
        }

        public void WriteKsMain()
        {
            if (isReading())
                return;

            _mainScript.WriteKsMain();
            _logicLabProjectVersion.WriteVersionInfo();
        }


        private bool isReading()
        {
            return _isReadingAxes || _isReadingMain;
        }

    }
}
