/*
 * Loads data tables into a shared, process-wide hashtable keyed by table name. Each table holds
 * JsonData rows and an optional map from an index column's value to a row number. Awake loads each
 * configured entry, preferring serializeData (a binary-serialized JSON string) over xmlData.
 * OnDestroy removes the entries not marked dontDestroyOnLoad. The static getters can only see a
 * table after some loader's Awake has stored it. Loading a key that already exists does nothing,
 * so the first copy loaded stays.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using LitJson;
using UnityEngine;

public class ZendeNexXMLLoader : MonoBehaviour
{
	/// <summary>
	/// The only payload accepted in serializeData: one JSON string, parsed with LitJson after
	/// deserializing.
	/// </summary>
	[Serializable]
	private class JsonStringFile
	{
		public string jsonString;
	}
	
	/// <summary>
	/// Only JsonStringFile's full type name resolves. Any other type named in the stream throws
	/// SerializationException, and that load stops.
	/// </summary>
	private sealed class JsonStringFileBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			if(typeName == typeof(JsonStringFile).FullName)
			{
				return typeof(JsonStringFile);
			}
			throw new SerializationException("Unexpected type: " + typeName);
		}
	}
	
	[Serializable]
	public class XMLData
	{
		// :: set this true if you want this table not destroy on level load
		public bool dontDestroyOnLoad = false;
		
		// :: the hashtable key
		public string tableKey;
		
		// :: only single file object can used
		// :: will save as index. ex "name" will create a hashtable[name] = 0
		public string indexKey;
		
		// :: xml file
		public TextAsset xmlData;
		// :: the format will serialize(JsonStringFile)
		public TextAsset serializeData;
	}
	
	// :: xml tables
	public XMLData[] xmlDatas;
	
	// :: this lead you can choose use hashtable index or not
	private class JsonTable
	{
		// :: ex indexTable["tom"] = 0
		// :: ex indexTable["jerry"] = 1
		public Hashtable indexTable;
		public JsonData data;	// :: indexTable[???] is table index
	}
	
	/// <summary>
	/// Created on first access and shared by every loader instance. Because it is static, its
	/// tables outlive scene changes until someone removes them.
	/// </summary>
	private class XmlDataBase // :: singleton
	{
		private static XmlDataBase database;
		public Hashtable xmlTable;
		
		private XmlDataBase()
		{
			xmlTable = new Hashtable();
		}
		public static XmlDataBase DB()
		{
			if(database == null)
			{
				database = new XmlDataBase();
			}
			return database;
		}
	}
	
#region Static
	public static JsonData GetTable(string tableKey)
	{
		JsonTable jsonTable = XmlDataBase.DB().xmlTable[tableKey] as JsonTable;
		return jsonTable.data;
	}
	
	/// <summary>
	/// Returns null for an unknown table. Otherwise indexKey must be present in that table's index:
	/// with indexTable["tom"] = 0, GetRow(key, "tom") returns data[0].
	/// </summary>
	public static JsonData GetRow(string tableKey, string indexKey)
	{
		JsonTable jsonTable = XmlDataBase.DB().xmlTable[tableKey] as JsonTable;
		if(jsonTable == null)
		{
			return null;
		}
		return jsonTable.data[(int)jsonTable.indexTable[indexKey]];
	}
	
	/// <summary>
	/// The row must have colKey, and its value is read as a string. Loaded XML attributes are
	/// always strings.
	/// </summary>
	public static string GetValue(string tableKey, string indexKey, string colKey)
	{
		JsonData row = GetRow(tableKey, indexKey);
		return (string)row[colKey];
	}
	
	// :: xmlData : read from xml file, memory cost, high speed
	public static void LoadDataWithXML(string tableKey, TextAsset xmlData, string indexKey = null)
	{
		// :: has data already
		if(XmlDataBase.DB().xmlTable.Contains(tableKey))
		{
			return;
		}
		
		XmlTextReader reader = new XmlTextReader(new System.IO.StringReader(xmlData.text));
		// With no resolver set, external DTDs and entities referenced by the XML are not fetched.
		reader.XmlResolver = null;

		// :: xml to json
		JsonData jsonData = parseXMLToJson(reader);
		XmlDataBase.DB().xmlTable.Add(tableKey, createJsonTable(jsonData, indexKey));
	}
	
	// :: bytes : read from serialize file, IO cost, less memory, low speed
	public static void LoadDataWithSerialize(string tableKey, byte[] bytes, string indexKey = null)
	{
		// :: has data already
		if(XmlDataBase.DB().xmlTable.Contains(tableKey))
		{
			return;
		}
		
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		binaryFormatter.Binder = new JsonStringFileBinder();
		Stream streamData = new MemoryStream(bytes);
		
		JsonStringFile jsonFile = (JsonStringFile)binaryFormatter.Deserialize(streamData);
		
    	JsonData jsonData = JsonMapper.ToObject(jsonFile.jsonString);
		XmlDataBase.DB().xmlTable.Add(tableKey, createJsonTable(jsonData, indexKey));
	}
	
	public static bool ContainsData(string tableKey)
	{
		return XmlDataBase.DB().xmlTable.Contains(tableKey);
	}
	
	public static void RemoveData(string tableKey)
	{
		XmlDataBase.DB().xmlTable.Remove(tableKey);
	}
	
	/// <summary>
	/// The first element becomes the root. Each later element becomes a new JsonData appended to
	/// the current node, with its attributes stored as string fields. For example,
	/// &lt;rows&gt;&lt;row name="tom"/&gt;&lt;/rows&gt; yields a root array [{"name":"tom"}]. Text
	/// content and other node types are ignored.
	/// </summary>
	private static JsonData parseXMLToJson(XmlTextReader reader)
	{
		bool hasSetRoot = true;
		// :: first table
		JsonData rootJsonData = new JsonData();
		JsonData curJsonData = null;
		JsonData preJsonData = null;
		bool isEmptyElement = false;
		
		while(reader.Read())
		{
			switch(reader.NodeType)
			{
			case XmlNodeType.Element:
				if(hasSetRoot)
				{
					curJsonData = rootJsonData;
					hasSetRoot = false;
				}
				else
				{
					preJsonData = curJsonData;
					curJsonData = new JsonData();
					preJsonData.Add(curJsonData); // :: parse current to previous table
				}
				
				// Read before walking the attributes, because the reader moves onto attribute
				// nodes, where this flag no longer describes the element.
				isEmptyElement = reader.IsEmptyElement;
				
				while(reader.MoveToNextAttribute()) // :: read all column in this table
				{
					curJsonData[reader.Name] = reader.Value;
				}
				
				// A self-closing element produces no EndElement, so the parser steps back to the
				// parent here.
				if(isEmptyElement)
				{
					curJsonData = preJsonData;
				}
				break;
			
			case XmlNodeType.EndElement:
				curJsonData = preJsonData;
				break;
			}
		}
		
		return rootJsonData;
	}
	
	/// <summary>
	/// Builds the index only when indexKey is non-empty. Rows without that column are skipped, and
	/// a repeated value makes Hashtable.Add throw. data must be an array of rows for the count and
	/// the integer indexing to work.
	/// </summary>
	private static JsonTable createJsonTable(JsonData data, string indexKey)
	{
		Hashtable indexTable = new Hashtable();
		
		if(indexKey != null && indexKey != string.Empty)
		{
			for(int i = 0, count = ((ICollection)data).Count; i < count; i++)
			{
				JsonData row = data[i];
				if(!((IDictionary)row).Contains(indexKey))
				{
					continue;	
				}
				indexTable.Add((string)row[indexKey], i);
			}
		}
		
		JsonTable jsonTable = new JsonTable();
		jsonTable.indexTable = indexTable;
		jsonTable.data = data;
		
		return jsonTable;
	}
#endregion

#region Monobehaviour
	/// <summary>
	/// An entry with neither asset set is skipped without any message.
	/// </summary>
	void Awake()
	{
		for(int i = 0; i < xmlDatas.Length; i++)
		{
			// :: Serialize
			if(xmlDatas[i].serializeData != null)
			{
				LoadDataWithSerialize(xmlDatas[i].tableKey, xmlDatas[i].serializeData.bytes, xmlDatas[i].indexKey);
			}
			// :: XML
			else if(xmlDatas[i].xmlData != null)
			{
				LoadDataWithXML(xmlDatas[i].tableKey, xmlDatas[i].xmlData, xmlDatas[i].indexKey);
			}
		}
	}
	
	/// <summary>
	/// Removes tables by key even if another loader put them there, so loaders that share a
	/// tableKey affect each other.
	/// </summary>
	void OnDestroy()
	{
		for(int i = 0; i < xmlDatas.Length; i++)
		{
			if(xmlDatas[i].dontDestroyOnLoad)
			{
				continue;
			}
			RemoveData(xmlDatas[i].tableKey);
		}
	}
#endregion
}
