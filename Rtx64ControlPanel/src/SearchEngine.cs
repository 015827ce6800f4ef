/*
 * Keyword search over an XML document embedded as an assembly resource. The document is found,
 * read and parsed on the first call, then kept in static properties for later calls. Each
 * SearchList element becomes at most one result, and that result gathers the Task of every
 * SearchLookup whose keywords match. Results are returned in document order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Rtx64ControlPanel
{ 	
    public class SearchEngine		
    {
        /// <summary>
        /// Raw XML text and parsed document, shared by all calls for the life of the process.
        /// </summary>
        private static string SearchContents { get; set; }
        private static XDocument Xdoc { get; set; }
        /// <summary>
        /// Enter a search string, get back all matching results
        /// </summary>
        /// <param name="searchString"></param>
        /// <returns></returns>
        public static List<SearchResult> Search(string searchString)
        {

            var results = new List<SearchResult>();
           
            // Loads and parses only once; later searches reuse the parsed document.
            if (Xdoc == null)
            {
                if (string.IsNullOrEmpty(SearchContents))
                    LoadSearchContents();
                Xdoc = XDocument.Parse(SearchContents);
            }
            
            // An empty query returns an empty list rather than every page.
            if (string.IsNullOrEmpty(searchString) || string.IsNullOrEmpty(SearchContents) || Xdoc == null) return results;
            // Lower-cased and split on the same separators used for the keyword lists, so both
            // sides are tokenized alike.
            var searchKeywords = searchString.ToLowerInvariant().Split(new[] { ";", " ", @"/t" }, StringSplitOptions.RemoveEmptyEntries);         
            
            {
                var q = from searchLists in Xdoc.Descendants("SearchList") 
                    select new
                    {
                        PageNameElement = searchLists.Element("PageName"),
                        PageLocationElement = searchLists.Element("PageLocation"),
                        ToolTipElment = searchLists.Element("ToolTip"),
                        SearchLookUps = searchLists.Descendants("SearchLookup")
                    };          

                foreach (var searchList in q)
                {
                    // Shared by all lookups in this SearchList, so several matching lookups
                    // produce one result with several tasks.
                    SearchResult result = null;

                    foreach (var searchLookUp in searchList.SearchLookUps)
                    {
                        var taskElement = searchLookUp.Element("Task");
                        var keywordsElement = searchLookUp.Element("Keywords");

                        // Lookups without a Task or Keywords element are skipped.
                        if (taskElement == null || keywordsElement == null)
                            continue;

                        var keywordMatches = false;

                        var taskKeywords = keywordsElement.Value.ToLowerInvariant()
                            .Split(new[] { ";", " ", @"/t" }, StringSplitOptions.RemoveEmptyEntries);
                        // Running total over all task keywords of how many search words are
                        // prefixes of each one. A match is reached when the total equals the
                        // number of search words: "pow man" against "power;management" gives 1
                        // after "power" and 2 after "management", so it matches.
                        var thisMatches = 0;
                        foreach (var taskkeyword in taskKeywords)
                        {
                            thisMatches += searchKeywords.Count(search => taskkeyword.StartsWith(search));
                            keywordMatches = (thisMatches == searchKeywords.Length);
                            if (keywordMatches)
                            {
                                break;
                            }
                        }

                        if (keywordMatches)
                        {
                            if (result == null)
                            {
                                // The first matching lookup creates the result. Its tooltip ends
                                // with that lookup's raw keyword text in brackets, and the
                                // RTX64_VERSION placeholder in the page name is replaced.
                                result = new SearchResult
                                {
                                    PageName = searchList.PageNameElement.Value.Replace("RTX64_VERSION", "RTX64 4.5"),
                                    PageLocation = searchList.PageLocationElement.Value,
                                    ToolTip =
                                        searchList.ToolTipElment.Value + " [" + keywordsElement.Value + "]"
                                };
                                results.Add(result);
                            }
                            // Each matching lookup adds its task, including the one that created
                            // the result.
                            result.Tasks.Add(taskElement.Value);
                        }
                    }
                }                
            }
        
            return results;
        }

        /// <summary>
        /// Looks for the first manifest resource of the calling assembly whose name contains
        /// "search.xml" in any letter case. If none is found or none can be read, SearchContents
        /// stays empty.
        /// </summary>
        private static void LoadSearchContents()
        {
            var asm = Assembly.GetCallingAssembly();
            foreach (var resourceName in asm.GetManifestResourceNames())           
            {
                if (resourceName.ToLowerInvariant().Contains("search.xml"))
                {
                    using (var stream = asm.GetManifestResourceStream(resourceName))
                    {
                        if (stream == null)
                        {
                            // A resource that returns no stream is skipped, and the next candidate
                            // is tried.
                            continue;
                        }
                        using (var reader = new StreamReader(stream))
                        {
                            SearchContents = reader.ReadToEnd();
                            break;
                        }
                    }
                }
            }        
        }
    }
}
