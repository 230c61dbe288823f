/*
 * Loads chance data from text assets under a Resources path, keeping each asset's parsed JSON and
 * raw text keyed by asset name, plus a sorted array of the names. LoadDebug then attaches a second
 * parsed JSON, read from matching .txt files in a folder under Application.dataPath, to entries
 * that are already loaded, so it has to run after LoadData. GetJSONData looks entries up by name,
 * or by position in the sorted names.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

using Boomlagoon.JSON;

public class MatchChanceJSONDataList
{
    public struct ChanceJSONData
    {
        public JSONObject base_data;
        public JSONObject debug_data;
    }

    protected bool m_isDataLoaded = false;

    private Dictionary<string, ChanceJSONData> m_json_data_list;
    private Dictionary<string, string> m_raw_data_list;
    private string[] m_json_names_list;

    public bool isDataLoaded
    {
        get { return m_isDataLoaded; }
    }

    public string[] names_list { get { return m_json_names_list; } }

    public Dictionary<string, string> raw_data_list { get { return m_raw_data_list; } }

    public void LoadData(string filePath)
    {
        Object[] data_array = Resources.LoadAll (filePath);

        m_json_data_list = new Dictionary<string, ChanceJSONData>();
        m_raw_data_list = new Dictionary<string, string>();
        m_json_names_list = new string[data_array.Length];


        int i = 0;
        foreach (Object obj in data_array)
        {
            // The cast throws if the path holds any resource that is not a TextAsset, and Add
            // throws if two assets share a name.
            TextAsset json_ref = (TextAsset)obj;
            m_json_names_list[i] = json_ref.name;
            m_json_data_list.Add(json_ref.name, new ChanceJSONData { base_data = JSONObject.Parse(json_ref.text) });
            m_raw_data_list.Add(json_ref.name, json_ref.text);
            i++;
        }

        m_isDataLoaded = true;
        // The sort runs after the dictionaries are filled, so index lookups follow alphabetical
        // order, not load order.
        System.Array.Sort(m_json_names_list);


        return;
    }

    public void LoadDebug(string filePath)
    {

        DirectoryInfo dir = new DirectoryInfo(Application.dataPath + "/" + filePath);
        FileInfo[] info = dir.GetFiles("*.txt");

        foreach (FileInfo f in info)
        {
            // The key is the text before the first dot, so "chance.v2.txt" matches the key
            // "chance".
            string name = f.Name.Split('.')[0];
            if (m_json_data_list.ContainsKey (name))
            {
                ChanceJSONData data = GetJSONData(name);
                // ChanceJSONData is a struct and GetJSONData returns a copy, so the changed copy
                // has to be written back into the dictionary.
                data.debug_data = JSONObject.Parse(File.ReadAllText(f.FullName));

                m_json_data_list[name] = data;
            }

        }

    }

    public Dictionary<string, ChanceJSONData>.KeyCollection GetKeys()
    {
        return m_json_data_list.Keys;
    }

    public bool HasData(string key)
    {
        if (m_json_data_list == null)
        {
            return false;
        }
        return m_json_data_list.ContainsKey(key);
    }

    public ChanceJSONData GetJSONData(string key)
    {

        // Reparses from the raw text when no parsed entry exists. If neither dictionary has the
        // key, the indexer below throws KeyNotFoundException.
        if (!m_json_data_list.ContainsKey(key) && m_raw_data_list.ContainsKey(key))
        {
            string json_text = m_raw_data_list[key];
            m_json_data_list[key] = new ChanceJSONData { base_data = JSONObject.Parse(json_text) };
        }

        return m_json_data_list[key];
    }

    public ChanceJSONData GetJSONData(int index)
    {
        // The index refers to the alphabetically sorted names, not to load order.
        string json_name = m_json_names_list[index];
        return GetJSONData(json_name);
    }


}
