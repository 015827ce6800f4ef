/*
 * Exposes the arguments passed to IAxis.Cam, alongside the status flags, waiting and abort that
 * come from IKsCommand. A caller can use them to read back how a cam coupling was configured.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Keeps the parameters a cam command was started with; all are read-only once the command
    /// exists.
    /// </summary>
    public interface ICamCommand : IKsCommand, INotifyPropertyChanged
    {
        /// <summary>
        /// Master is an axis object here, where IMotion.SetAxisCam takes the master as an index.
        /// </summary>
        IAxis Master
        {
            get;
        }

        /// <summary>
        /// Table likewise stands for the cam table index that SetAxisCam receives.
        /// </summary>
        ICamTable Table
        {
            get;
        }

        bool Permanent
        {
            get;
        }

        double MasterOffset
        {
            get;
        }

        double SlaveOffset
        {
            get;
        }

        double MasterScaling
        {
            get;
        }

        double SlaveScaling
        {
            get;
        }

        McCamStartMode StartMode
        {
            get;
        }
        
        double StartParameter
        {
            get;
        }

        McSource MasterValueSource
        {
            get;
        }

        McBufferMode BufferMode
        {
            get;
        }
    }
}
