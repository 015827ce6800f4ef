namespace RennoLix.KINGSTAR.ControlPanel
{
}
