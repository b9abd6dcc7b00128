/*
 * Parses XML text assets into a process-wide table of Node trees keyed by string, so other code
 * can fetch a parsed tree with GetXMLData. On Awake each configured entry is added, either by
 * deserializing its binary bytes when present or by parsing its XML text, and OnDestroy removes
 * the same keys. Node keeps only element names, attributes and children, so text content is
 * dropped. Adding a key that already exists is ignored, so the first tree loaded for a key stays.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

public class GXML : MonoBehaviour
{
	[Serializable]
	public class XMLData
	{
		public string		key;
		public TextAsset	xmlData;
		public TextAsset	serializeData;
	}

	public XMLData[]	xmlDatas;
	public bool			generateToSerializable = false;

	[Serializable]
	public class Node
	{
		string						nodeName;
		Node						parent;
		Hashtable					attributes;
		ArrayList					childNodes;
		
		public Node()
		{
			nodeName	= string.Empty;
			parent		= null;
			attributes	= new Hashtable();
			childNodes	= new ArrayList();
		}

		public Node( XmlTextReader reader )
			: this()
		{
			parseXMLData( reader );
		}

		public string getName()
		{
			return( nodeName );
		}

		public Node getParent()
		{
			return( parent );
		}

		public int getAttributeCount()
		{
			return( attributes.Count );
		}

		public string getAttribute( string key )
		{
			return( (string)attributes[ key ] );
		}

		public int getChildCount()
		{
			return( childNodes.Count );
		}

		public Node getChild( int index )
		{
			return( (Node)childNodes[ index ] );
		}

		/// <summary>
		/// Walks the reader once, keeping node as the current open element. The first element names
		/// this node, each later element becomes a child of the current one, and each end tag
		/// climbs back to the parent. For &lt;a&gt;&lt;b/&gt;&lt;/a&gt;, a names this node, then b
		/// is added as its child and, being empty, climbs back to a at once.
		/// </summary>
		void parseXMLData( XmlTextReader reader )
		{
			bool first	= true;
			Node node	= this;
			bool emptyElement	= false;

			while( reader.Read() )
			{
				switch( reader.NodeType )
				{
				case XmlNodeType.Element:
					if( first ) {
						node.nodeName	= reader.Name;
						first			= false;
					}
					else {
						node = node.addChild( reader.Name );
					}
					// Read before the attribute loop, because MoveToNextAttribute moves the reader
					// off the element node.
					emptyElement = reader.IsEmptyElement;

					while( reader.MoveToNextAttribute() ) {
						node.addAttribute( reader.Name, reader.Value );
					}

					// Empty elements produce no EndElement, so the climb back to the parent
					// happens here instead.
					if( emptyElement ) {
						node = node.parent;
					}
					break;

				case XmlNodeType.EndElement:
					node = node.parent;
					break;
				}
			}
		}

		Node addChild( string nodeName )
		{
			Node emptyNode		= new Node();
			emptyNode.nodeName	= nodeName;
			emptyNode.parent	= this;

			childNodes.Add( emptyNode );

			return( emptyNode );
		}

		void addAttribute( string attrName, string attrValue )
		{
			attributes.Add( attrName, attrValue );
		}
	}

	class XmlDataBase
	{
		static XmlDataBase database = null;

		public Hashtable xmlTable = null;

		XmlDataBase()
		{
			xmlTable = new Hashtable();
		}

		/// <summary>
		/// Creates the shared table on first use, and every GXML component reads and writes that
		/// same table.
		/// </summary>
		public static XmlDataBase DB()
		{
			if( database == null ) database = new XmlDataBase();

			return( database );
		}
	}

	public static Node GetXMLData( string key )
	{
		return( (Node)XmlDataBase.DB().xmlTable[ key ] );
	}

	public static void AddXMLData( string key, TextAsset xmlData )
	{
		// A key that is already present keeps its existing tree, and the new text is not parsed.
		if( XmlDataBase.DB().xmlTable.Contains( key ) ) return;

		Node top	= new Node( new XmlTextReader( new StringReader( xmlData.text ) ) );
		XmlDataBase.DB().xmlTable.Add( key, top );
	}

	public static void AddSerializeXMLData( string key, byte[] bytes )
	{
		if( XmlDataBase.DB().xmlTable.Contains( key ) ) return;

		BinaryFormatter binaryFormatter	= new BinaryFormatter();
		Stream stream					= new MemoryStream( bytes );

		Node top = (Node)binaryFormatter.Deserialize( stream );

		XmlDataBase.DB().xmlTable.Add( key, top );
	}

	public static void RemoveXMLData( string key )
	{
		XmlDataBase.DB().xmlTable.Remove( key );
	}

	void Awake()
	{
		// Serialized bytes take precedence over the XML text when an entry has both.
		for( int i = 0; i < xmlDatas.Length; ++i ) {
			if( xmlDatas[ i ].serializeData != null ) {
				AddSerializeXMLData( xmlDatas[ i ].key, xmlDatas[ i ].serializeData.bytes );
			}
			else {
				AddXMLData( xmlDatas[ i ].key, xmlDatas[ i ].xmlData );
			}
		}
	}

	void OnDestroy()
	{
		// Removes every listed key from the shared table, even an entry that another component
		// added first under the same key.
		for( int i = 0; i < xmlDatas.Length; ++i ) {
			RemoveXMLData( xmlDatas[ i ].key );
		}
	}

	void OnDrawGizmosSelected()
	{
		if( generateToSerializable ) {
			generateToSerializable = false;
		}
	}
}
