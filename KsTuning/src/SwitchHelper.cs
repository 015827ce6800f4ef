/*
 * Produces text describing a digital input bit of an axis or I/O module: GetDesc looks the module
 * up through the slaves, adds its custom name and, while the slave is operational, the live bit
 * value, falling back to GetStaticDesc's text when no module is found.
 */
using RennoLix.KINGSTAR.TuningCore;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;
using KsLanguage;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace KsTuning
{
  public class SwitchHelper : ISwitchHelper
  {
    public SwitchHelper(ISlaves slaves, RennoLix.KINGSTAR.Class.ISubsystemInfo subsystemInfo)
    {
      _slaves = slaves;
      _subsystemInfo = subsystemInfo;
    }

    public async System.Threading.Tasks.Task<string> GetDesc(ModuleType type, int index, int bitOffset)
    {
      try
      {
        // An axis lookup is skipped when the subsystem has servo input off, so such axes get only
        // the static text.
        var suppress = type == ModuleType.Axis && !_subsystemInfo.ServoInput;
        var module = suppress ? null : (type == ModuleType.Axis ? (IModuleCamp)_slaves.GetAxis(index): _slaves.GetIO(index));
        if (module == null)
        {
          return GetStaticDesc(type, index, bitOffset);
        }

        // Great, there's a module. Add in the name
        var deviceAndOffset = getDeviceAndOffset(type, index, bitOffset, module.ModuleConfig.CustomName.ConfigValue);

        // Add in the value if the device is operational.
        if (module.Module.SlaveState == EcatState.Op)
        {
          // In other slave states no read is attempted.
          var val = await module.Module.ReadDigitalInput(bitOffset);
          return $"{deviceAndOffset} ({LAN.CURRENT_VALUE} {val})";
        }
        return deviceAndOffset;
      }
      catch (Exception ex)
      {
        // Any failure, including in the lookup or read, is logged and yields an empty string
        // instead of propagating.
        _logger.Error(ex.ToString());
        return String.Empty;
      }
    }

    private static string getDeviceAndOffset(ModuleType type, int index, int bitOffset, string customName)
    {
      // Singular unless the offset exceeds 1, so offsets 0 and 1 read as bit and 3 as bits.
      var bitsOrBit = bitOffset > 1 ? LAN.BITS : LAN.BIT;
      return $"{TranslationHelper.ToTranslation(type)} {LAN.INDEX_LOWER_CASE} {index} {customName}, {LAN.OFFSET_LOWER_CASE} {bitOffset} {bitsOrBit}";
    }

    public static string GetStaticDesc(ModuleType type, int index, int bitOffset)
    {
      var bitsOrBit = bitOffset > 1 ? LAN.BITS : LAN.BIT;
      return $"{TranslationHelper.ToTranslation(type)} {LAN.INDEX_LOWER_CASE} {index}, {LAN.OFFSET_LOWER_CASE} {bitOffset} {bitsOrBit}";
    }

    private ISlaves _slaves;
    private RennoLix.KINGSTAR.Class.ISubsystemInfo _subsystemInfo;
    private static log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
  }
}
