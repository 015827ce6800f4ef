using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;
using ESIParser;
using DeviceType = ESIParser.DeviceType;

namespace ESIBase
{
    public static class DatKesiPostProcess
    {
        public static void PostProcessDatKesi(IEnumerable<ESIParser.EtherCATInfo> ecatInfos)
        {
            // Materialized once so both loops and the migration work on the same device objects.
            var devices = ecatInfos.SelectMany(ecat => ecat.Devices).ToList(); // .Dat 에서 추출 이후 PostProcess 과정을 거치지 않는 Module은 하드웨어가 연결되어 있지 않기 때문에 PDO Configuration, Mapping 확인 등의 작업을 수행하지 않고, Dat에 정보가 저장 되지 않은 Mapping에 간접적으로 관련된 Unit 정보 등도 수행하지 않는다. 
            
            foreach (var device in devices)
            {               
                SetPropertiesNotSerialized(device); // 저장되지 않는 필드이거나 저장했을 때 오류가 발생하여 아예 저장하지 않게 설정된 필드를 갱신 해준다.                 
            }

            // Must run after SetPropertiesNotSerialized and before the conflict check, which
            // expects migrated data.
            DatKesiMigrator.MigrateDatKesiInOldVersions(ecatInfos); // 하위 버전 호환성 마이그레이션 작업
            
            foreach (var device in devices)
            {                 
                // Throws on the first device with an unsupported type, stopping the rest of
                // post-processing.
                CheckPdoConfigTypeConflict(device); // 1.Pdo Type Conflict Check, 비정상 .Dat/.Kesi 확인 // 모든 dat migration이 끝난 후에 수행되어야 한다.
            }
        }

        public static void SetPropertiesNotSerialized(DeviceType device)
        {
            device.KS.ProcessData.PDOs.ForEach(pdo =>
            {
                // UpdateBitLen resets CorrectedBitLen, so the stored value is saved first and
                // restored afterwards.
                var correctedBitLen = pdo.CorrectedBitLen; // CorrectedBitLen은 저장되고 UpdateBitLen() 수행시 초기화 되는 프로퍼티이므로, pdo.UpdateBitLen() 수행 전에 correctedBitLen 저장 후 pdo.UpdateBitLen() 수행.
                pdo.UpdateBitLen(); // '5304 - OMM' 하위 버전 호환성 수정 관련(BitLen 업데이트 작업은 UI에서 해당 모듈의 도메인을 확인 할 때 필요 => 어차피 Mapping 작업을 하면 공통으로 필요하므로 Migration 작업에 넣게 되면 중복이 됨.)
                pdo.CorrectedBitLen = correctedBitLen; // 위 동작들을 수행 후 저장된 correctedBitLen 값을 다시 세팅
            });
        }

        /// <summary>
        /// Allowed types depend on PDO assignment and config support and whether the device is a
        /// drive; anything else throws with the device identity and the allowed list.
        /// </summary>
        public static void CheckPdoConfigTypeConflict(DeviceType device)
        {
            var supportedPdoConfigTypes = ESIParser.KSProcessData.GetSupportedPdoConfigTypes(device.IsPdoAssignmentSupported, device.IsPdoConfigSupported, device.KS.IsDrive);
            var pdoConfigType = device.KS.ProcessData.Type;

            if (!supportedPdoConfigTypes.Contains(pdoConfigType))
                throw new Exception(string.Format("\"{0}\" PDO configuration type is not supported for this device ({1}). Supported types: \"{2}\"", pdoConfigType, device.GetIdentityInformation(), string.Join(",", supportedPdoConfigTypes)));
        }
    }
}
