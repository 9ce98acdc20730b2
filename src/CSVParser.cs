/*
 * Turns comma- or semicolon-separated text into a list of string-array rows, read either from a
 * Resources text asset or from a file on disk. Both loaders clear and refill one shared list and
 * return that same list object, so a later load also changes rows a caller got earlier.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class CSVParser
{ 
 	private TextAsset csvData;
 	private List<string[]> CSV_DATA_INFO = new List<string[]>();
 	private char[] delimiters = new char[]{',',';'};
 	private char[] delimiterSet = new char[]{'\n', '\t', '\r'};
 	
 	public List<string[]> LoadResourcesCSVData(string url) 
 	{
	    csvData = Resources.Load(url) as TextAsset;
	    string data = csvData.text;
	    // Newline, tab and carriage return all end a row and empty pieces are removed, so a tab
	    // starts a new row and blank lines vanish.
	    string[] dataItem = data.Split(delimiterSet, System.StringSplitOptions.RemoveEmptyEntries);
	    CSV_DATA_INFO.Clear();
	    foreach (string rowItem in dataItem)
	    {
  		 	if(rowItem != null)
  		 	{
  		 	 	// Empty fields are dropped, so "a,,b" gives two cells, not three, and later
  		 	 	// columns move left.
  		 	 	string[] eachLine = rowItem.Split(delimiters,System.StringSplitOptions.RemoveEmptyEntries);
   				CSV_DATA_INFO.Add(eachLine);	
  		 	}
	    }
	    return CSV_DATA_INFO;
	}

    public List<string[]> LoadCSVFromLocal(string fileName) 
    {
        if (File.Exists(fileName))
        {
            string[] data = File.ReadAllLines(fileName);

            CSV_DATA_INFO.Clear();
            foreach (string rowItem in data)
            {
                if (rowItem != null)
                {
                    string[] eachLine = rowItem.Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries);
                    CSV_DATA_INFO.Add(eachLine);
                }
            }
            return CSV_DATA_INFO;            

        }
        // A missing file gives null rather than an empty list.
        return null;
    }

}
