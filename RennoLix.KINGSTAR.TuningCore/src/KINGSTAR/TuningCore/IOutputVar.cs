/*
 * Output variable with editable write-input text and a Write call; it also supports edit
 * transactions and disposal.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IOutputVar : IInputOutputVarBase, System.ComponentModel.IEditableObject, IDisposable
    {
        string WriteInput { get; set; }
        void Write();
    }
}
