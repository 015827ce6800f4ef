/*
 * Exposes a dictionary file name string together with a settable DictionaryType value.
 */
namespace ESIParser43
{
    public interface IDictionaryOwner
    {
        string DictionaryFile { get; }
        DictionaryType Dictionary { get; set; }
    }
}
