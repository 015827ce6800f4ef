/*
 * Five compilation phases valued 0 to 4, from ONSAVE through POSTDOWNLOAD.
 */
namespace KsTuning.RennoTo
  {
  public enum COMPILATIONPHASE
    {
    ONSAVE = 0,
    PREBUILD,
    POSTBUILD,
    PREDOWNLOAD,
    POSTDOWNLOAD
    }
  }
