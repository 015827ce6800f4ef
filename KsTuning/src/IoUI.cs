/*
 * UI node for an IO module that watches only the input length and output length settings of its
 * configuration.
 */
using System.Windows;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;
using KsLanguage;

namespace KsTuning
{
    public class IoUI : UiNode
    {
        public IoUI(IIoConfig ioConfig) : base(null)
        {
            WatchChildren(
                ioConfig.InputLength,
                ioConfig.OutputLength                
            );
        }
    }
}
