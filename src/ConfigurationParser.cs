/*
 * Holds the parsed game configuration as a static map from sheet name to row list and wraps each
 * sheet's rows in ConfigurationRow objects on demand, caching them until the next Initialize.
 */
using SBS.JSON;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using System.Xml.Linq;

public class ConfigurationParser
{
	private static Dictionary<string, object> configDataMap = null;
	private static Dictionary<string, List<ConfigurationRow>> cachedRowsMap;

	public static void Initialize(Dictionary<string, object> configData)
	{
		Debug.LogWarning("ConfigurationParser::Initialize");
		configDataMap = configData;
		// A new cache means rows built from an earlier configuration are never returned.
		cachedRowsMap = new Dictionary<string, List<ConfigurationRow>>();
	}

	private static void Test()
	{
	}

	/// <summary>
	/// Returns the cached list unless forceRefresh drops it first; otherwise builds and caches one
	/// row per dictionary in the sheet. Initialize must run first, since configDataMap starts null.
	/// A missing sheet logs an error and returns a new empty list that is not cached, so every
	/// later call logs again.
	/// </summary>
	public static List<ConfigurationRow> GetList(string sheetName, bool forceRefresh = false)
	{
		if(cachedRowsMap == null)
		{
			cachedRowsMap = new Dictionary<string, List<ConfigurationRow>>();
		}

		// Ensure that the data is fresh.
		if(forceRefresh && cachedRowsMap.ContainsKey(sheetName))
		{
			cachedRowsMap.Remove(sheetName);
		}

		if(cachedRowsMap == null)
		{
			cachedRowsMap = new Dictionary<string, List<ConfigurationRow>>();
		}

		// Cache before instantiating the rows.
		if(cachedRowsMap.ContainsKey(sheetName))
		{
			return cachedRowsMap[sheetName];
		}

		// Create the rows.
		List<ConfigurationRow> rowList = new List<ConfigurationRow>();
		if(configDataMap.ContainsKey(sheetName))
		{
			List<object> rows = configDataMap[sheetName] as List<object>;
			foreach(object rowObj in rows)
			{
				Dictionary<string, object> rowData = rowObj as Dictionary<string, object>;
				ConfigurationRow row = new ConfigurationRow(rowData);
				rowList.Add(row);
			}

			cachedRowsMap.Add(sheetName, rowList);

			return rowList;
		}

		Debug.LogError("Sheet NOT PRESENT ->  " +sheetName);

		// Reutrn empty.
		return rowList;
	}

}
