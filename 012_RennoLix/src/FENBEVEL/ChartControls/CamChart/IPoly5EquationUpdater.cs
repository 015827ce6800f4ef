namespace RennoLix.FENBEVEL.ChartControls.CamChart
{
    using System;
    using RennoLix.FENBEVEL.CurveEquation;

    public interface IPoly5EquationUpdater
    {
        /// <summary>
        /// Call once; EquationUpdated signals that new equations are available.
        /// </summary>
        void StartListening();

        event EventHandler<EventArgs> EquationUpdated;
    }
}
