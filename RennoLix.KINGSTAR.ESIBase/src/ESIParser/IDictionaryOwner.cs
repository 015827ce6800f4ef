/*
 * Owns a dictionary file path and a settable DictionaryType value.
 */
namespace ESIParser {
	public interface IDictionaryOwner {
		string DictionaryFile { get; }
		DictionaryType Dictionary { get; set; }
	}
}
