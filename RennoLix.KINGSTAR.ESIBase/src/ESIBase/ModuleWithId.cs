/*
 * Pairs a module with its EtherCATInfo and a key built from the vendor id and the module ident.
 */
using ESIParser;

namespace ESIBase
{
  public class ModuleWithId
  {
    public ModuleWithId(EtherCATInfo ecatInfo, ModuleType module)
    {
      this.EcatInfo = ecatInfo;
      this.Module = module;
      this.Id = new ESIModuleId(ecatInfo.Vendor.Id, module.Type.ModuleIdent);
    }

    public ESIModuleId Id { get; }

    public EtherCATInfo EcatInfo { get; }

    public ModuleType Module { get; }
  }
}
