namespace ESIImport
{
    /// <summary>
    /// A contract to access a repository of the entry information for the default variables
    /// </summary>
    public interface IDefaultVariablesVM
    {
        /// <summary>
        /// Entry infomation regositiory(vm repository)
        /// </summary>
        EntryDisplayInfoProviderRepository<EntryHeaderVM> EntryVmRepository { get; }
    }
}
