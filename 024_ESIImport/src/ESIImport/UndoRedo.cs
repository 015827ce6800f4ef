using System.Collections.Generic;

namespace ESIImport
{
    /// <summary>
    /// The property changes the editors record, latest first, and those undone, for redo.
    /// </summary>
    public static class UndoRedo
    {
        private static readonly Stack<UndoElement> _undoStack = new Stack<UndoElement>();
        private static readonly Stack<UndoElement> _redoStack = new Stack<UndoElement>();

        /// <summary>
        /// While false, pushed changes are not recorded.
        /// </summary>
        public static bool Enabled { get; set; } = true;

        /// <summary>
        /// A new change makes the undone ones unreachable, so redo is cleared.
        /// </summary>
        public static void UndoPush(UndoElement element)
        {
            if (!Enabled)
                return;
            _undoStack.Push(element);
            _redoStack.Clear();
        }

        public static void UndoClear()
        {
            _undoStack.Clear();
        }

        public static void RedoClear()
        {
            _redoStack.Clear();
        }
    }
}
