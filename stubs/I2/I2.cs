// Stand-in for I2 Localization: GetTranslation("Category/Term") answers the English text from the
// game's terms file (src/Localization.csv: term, then the text after the first comma).
using System;
using System.Collections.Generic;
using System.IO;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string> terms;

        /// <summary>Null for a term the file lacks, as I2 gives nothing to show.</summary>
        public static string GetTranslation(string Term)
        {
            if (terms == null)
            {
                terms = new Dictionary<string, string>();
                foreach (var line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Localization.csv")))
                {
                    var comma = line.IndexOf(',');
                    if (comma > 0) terms[line.Substring(0, comma)] = line.Substring(comma + 1);
                }
            }
            return terms.TryGetValue(Term, out var text) ? text : null;
        }
    }
}
