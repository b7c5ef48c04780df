/*
 * At Start, parses the XML text asset and collects the first child's value of every tip element.
 * It then shows one of them, chosen at random and prefixed with "Tool Tip: ".
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using UnityEngine.UI;

public class ToolTip : MonoBehaviour
{
	[SerializeField]
	private Text toolTip;
	
	[SerializeField]
	private TextAsset textAsset;
	
	private XmlDocument xmlDoc;
	private string[] tips;
	// Use this for initialization
	void Start ()
	{	
		xmlDoc = new XmlDocument();
		// A null resolver stops the parser from fetching external DTDs or entities referenced by
		// the asset.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(textAsset.text);
		tips = ReturnAllOfAnElement("tip");
		toolTip.text = "Tool Tip: " + tips[Random.Range(0, tips.Length)];
	}
	
	private string[] ReturnAllOfAnElement(string element)
	{
		List<string> values = new List<string>();
		
		XmlNodeList nodes = xmlDoc.GetElementsByTagName(element);
		
		for(int i=0; i<nodes.Count; i++)
		{
			values.Add(nodes[i].FirstChild.Value);
		}
		return values.ToArray();
	}
}
