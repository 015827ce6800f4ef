namespace ESIImport
{ 
    /// <summary>
    /// Provides ESIImport application's configuration
    /// </summary>
    public interface IAppConfig
    {
        /// <summary>
        /// See <see cref="IDictionaryCache.GetDictionaryData"/>
        /// </summary>
        bool ShowDictionaryByDefault { get; }
    }
}
