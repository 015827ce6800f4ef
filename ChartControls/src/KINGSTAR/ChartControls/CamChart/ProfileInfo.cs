/*
 * Bundles the profile an X value belongs to with the X and Y spans CurveYGetter uses to shift
 * between profiles.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class ProfileInfo
    {
        public ProfileInfo(ProfileType profile, double profileXSpan, double profileYSpan)
        {
            ProfileType = profile;
            ProfileXSpan = profileXSpan;
            ProfileYSpan = profileYSpan;
        }

        public ProfileType ProfileType { get; }
        public double ProfileXSpan { get; }
        public double ProfileYSpan { get; }
    }
}
