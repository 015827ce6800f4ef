/*
 * UI node whose watched children are an I/O device's input length and output length settings.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// 设置IO的输入输出长度
    /// </summary>
    public class IoLengthUI : UiNode
    {
        public IoLengthUI(IIoConfig ioConfig) : base(null)
        {
            this.WatchChildren(ioConfig.InputLength, ioConfig.OutputLength);
        }
    }
}
