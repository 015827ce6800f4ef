using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using ESIParser;

namespace ESIBase
{
    public class DatKesiMigrator
    {
        public static void MigrateDatKesiInOldVersions(System.Collections.Generic.IEnumerable<ESIParser.EtherCATInfo> ecatInfos)
        {
            // Runs the version 3 step first, then the version 2 step; databases below 2 go through
            // both in that order.
            ecatInfos
                .Where(e => e.DBVersion < 3)
                .ForEach(e => MigrateDBVersionLessThan3(e, e.DBVersion));

            ecatInfos
                .Where(e => e.DBVersion < 2)
                .ForEach(e => MigrateDBVersionLessThan2(e));                            
        }  

        /// <summary>
        /// dbVersion is passed through so PdoFixer can also apply the older name fix for versions
        /// below 2.
        /// </summary>
        static void MigrateDBVersionLessThan3(EtherCATInfo ecat, uint dbVersion)
        {
            foreach (var d in ecat.Devices)
            {
                // KS PDO entry의 Name 클레스발 변경 작업.
                PdoFixer.CopyInfoFromEsiPdo(d.PDOs, d.KS.ProcessData.PDOs, dbVersion);

                // Records the fixed entry set as a separate copy of the available entries.
                d.KS.ProcessData.AvailableKSEntriesForAllAxes.AddRange(d.KS.ProcessData.AvailableKSEntries); // AvailableKSEntriesForAllAxes와 같이 고정인 정보를 기록해놓기 위함.
            }

            // Manual PDO Settings에 대한 초기화를 위한 마이그레이션 수행.
            foreach (var dev in ecat.Devices)
            {
                foreach (var pdo in dev.KS.ProcessData.PDOs)
                {
                    // Default and manual entries start as independent copies of the applied
                    // entries, so editing one does not change the others.
                    pdo.DefaultEntries = pdo.AppliedEntries.Select(e => e.Copy()).ToSmartCollection();
                    pdo.ManualEntries = pdo.AppliedEntries.Select(e => e.Copy()).ToSmartCollection();
                }
            }
        }       

        static void MigrateDBVersionLessThan2(EtherCATInfo ecat)
        {
            // Mapping results are not stored in the file, so they are rebuilt only when this
            // setting is on.
            if (AppConfig.UpdateProcessDataMappingResultWhenReadingDatOrKesi)
            {
                //Mapping 결과 정보가 Dat/Kesi에 저장 되지 않기 때문에 Migration 작업을 진행한다. (2021.03 슬레이브 Input Mapping 결과를 확인 하기 위함.)
                ecat.Devices.ForEach(dev => ProcessDataMappingResultUpdater.UpdateMappingResult(dev.KS, dev, dev.Mailbox?.CoE));
            }

            ecat.Modules.ForEach(module =>ModulePostProcessor.GeneratePdoConfigCommands(module));
        }
    }
}
