/*
 * Enums naming the UI pages and the states PLC code can be in.
 */
namespace RennoLix.KINGSTAR.ControlPanel
{
    public enum Page{Main, Document, About}
    public enum PlcCodeState{ Downloaded, NotExists, Executing}
}
