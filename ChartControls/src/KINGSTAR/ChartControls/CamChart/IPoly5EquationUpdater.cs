/*
 * Once started, raises EquationUpdated whenever it refreshes its equations.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using System;
    using RennoLix.KINGSTAR.CurveEquation;

    public interface IPoly5EquationUpdater
    {
        void StartListening();

        event EventHandler<EventArgs> EquationUpdated;
    }
}
