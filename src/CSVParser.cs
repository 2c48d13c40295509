using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class CSVParser
{

    /// <summary>
    /// Splits one line on the separator. Quote characters only toggle quoted mode and are dropped,
    /// so a separator inside quotes stays in the field and a doubled quote adds nothing.
    /// </summary>
    public static string[] CsvSplit(string text, char seperator)
    {
        List<string> result = new List<string>();
        
        string field = string.Empty;
        bool inQuote = false;
        
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '"')
            {
                inQuote = !inQuote;
            }
            else if (text[i] == seperator && !inQuote)
            {
                result.Add(field);
                field = string.Empty;
            }
            else
            {
                field += text[i];
            }
        }
        
        // An empty last field is not added: "a,b," yields two fields and an empty line yields
        // none.
        if (field.Length > 0)
            result.Add(field);
        
        return result.ToArray();
    }

    /// <summary>
    /// Parse test CSV file
    /// </summary>
    /// <param name="path">Path of CSV file</param>
    /// <returns>List of string[]</returns>
    public static List<string[]> ParseCSV(string path)
    {
        List<string[]> csvData = new List<string[]>();

        // Each line is split on its own, so a quoted field cannot span lines.
        using (StreamReader file = new StreamReader(path))
        {
            string line;

            while ((line = file.ReadLine()) != null)
            {
                string[] data = CsvSplit(line, ',');
                csvData.Add(data);
            }
        }

        return csvData;
    }

    /// <summary>
    /// Convert CSV file to an ArrayList
    /// where the first line of the CSV will be interpreted
    /// as Hashtable keys
    /// </summary>
    /// <param name="path">Path of CSV file</param>
    /// <returns>ArrayList</returns>
    public static ArrayList ParseCSVToJSONReady(string path)
    {
        List<string[]> csvData = ParseCSV(path);

        // Needs at least a header line; with an empty file the capacity is -1, which throws.
        ArrayList jsonReady = new ArrayList(csvData.Count - 1);
        string[] keys = csvData[0];

        // start one line after, because the first one will be
        // used as keys
        for(int i = 1; i < csvData.Count; ++i)
        {
            string[] line = csvData[i];

            Hashtable currentEntry = new Hashtable(keys.Length);
            jsonReady.Add(currentEntry);

            // Columns follow the header, so extra fields in a row are dropped and a short row is
            // padded with empty strings.
            for (int column = 0; column < keys.Length; ++column)
            {
                // check to make sure we haven't gone past this line
                if (column < line.Length)
                {
                    currentEntry[keys[column]] = line[column];
                }
                else
                {
                    // if there trailing commas in the csv file, this fixes
                    // the lining up problem they cause
                    currentEntry[keys[column]] = string.Empty;
                }

            }

        }

        return jsonReady;

    }

    /// <summary>
    /// Parse CSV file into JSON string file
    /// </summary>
    /// <param name="csvPath">Path of CSV file</param>
    /// <param name="jsonPath">Output path</param>
    public static void ConvertToJSONFile(string csvPath, string jsonPath)
    {
        ArrayList csvData = ParseCSVToJSONReady(csvPath);

        string json = MiniJSON.JsonEncode(csvData);
        
        using (StreamWriter writer = new StreamWriter(jsonPath))
        {
            writer.Write(json);
            writer.Close();
        }
    }
}
