// Working replacement for the XMLInStream asset, on System.Xml: List(tag, action) calls action on
// each child element of that tag in order; Attribute reads the current element's attribute and
// Content the text of its child element, numbers in the invariant culture.
using System;
using System.Globalization;
using System.Xml;

public class XMLInStream
{
	XmlElement m_element;

	public XMLInStream(string xml)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xml);
		m_element = doc.DocumentElement;
	}
	XMLInStream(XmlElement element) { m_element = element; }

	public XMLInStream List(string tag, Action<XMLInStream> action)
	{
		foreach (XmlNode node in m_element.ChildNodes)
			if (node is XmlElement && node.Name == tag) action(new XMLInStream((XmlElement)node));
		return this;
	}

	static T Parse<T>(string text) { return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture); }

	public XMLInStream Attribute(string name, out int value) { value = Parse<int>(m_element.GetAttribute(name)); return this; }
	public XMLInStream Attribute(string name, out float value) { value = Parse<float>(m_element.GetAttribute(name)); return this; }
	public XMLInStream Attribute(string name, out string value) { value = m_element.GetAttribute(name); return this; }

	string Text(string name)
	{
		XmlNode node = m_element[name];
		return node == null ? "" : node.InnerText.Trim();
	}
	public XMLInStream Content(string name, out int value) { value = Parse<int>(Text(name)); return this; }
	public XMLInStream Content(string name, out float value) { value = Parse<float>(Text(name)); return this; }
	public XMLInStream Content(string name, out string value) { value = Text(name); return this; }
}
