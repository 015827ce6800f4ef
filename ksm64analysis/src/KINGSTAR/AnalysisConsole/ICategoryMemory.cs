/*
 * Declares a cache of category info that can be updated continuously or stopped, plus a lookup of
 * a category name by short index.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface ICategoryMemory
  {
    IEnumerable<CategoryInfo> CategoriesCache { get; }

    void UpdateCategoriesCacheContinuously();
    void StopUpdatingCategoriesCache();
    string GetCategoryName(short index);
  }
}
