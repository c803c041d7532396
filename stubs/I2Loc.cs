// Stand-in for the I2 Localization plug-in (I2.Loc): the English texts of
// Resources/I2Languages.csv beside the program, a "Key,English" table.
using System;
using System.Collections.Generic;
using System.IO;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguageCode { get { return "en"; } }
    }

    public static class ScriptLocalization
    {
        static Dictionary<string, string> terms;

        /// <summary>The term's text in the current language; the term itself where it has none.</summary>
        public static string Get(string Term)
        {
            if (terms == null)
            {
                terms = new Dictionary<string, string>();
                string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv"));
                int english = Array.IndexOf(lines[0].Split(','), "English");
                for (int i = 1; i < lines.Length; i++)
                {
                    string[] fields = lines[i].Split(',');
                    terms[fields[0]] = fields[english];
                }
            }
            string text;
            return terms.TryGetValue(Term, out text) ? text : Term;
        }
    }
}
