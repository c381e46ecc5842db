// Stand-in for the GotDotNet XPathReader library: a streaming XmlReader that stops on elements matching a simple location path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GotDotNet.XPath
{
	/// <summary>
	/// Reads forward through an XmlReader; ReadUntilMatch stops on the next element whose path matches
	/// the given location path (steps of element names or *, joined by / for a child or // for a descendant).
	/// </summary>
	public class XPathReader : XmlReader
	{
		private readonly XmlReader _reader;
		private readonly List<KeyValuePair<string, bool>> _steps = new List<KeyValuePair<string, bool>>();
		private readonly List<string> _path = new List<string>();

		public XPathReader(string url, string xpath) : this(XmlReader.Create(url, Settings()), xpath) { }
		public XPathReader(TextReader reader, string xpath) : this(XmlReader.Create(reader, Settings()), xpath) { }
		public XPathReader(XmlReader reader, string xpath)
		{
			_reader = reader;
			string rest = xpath ?? "";
			bool descendant = !rest.StartsWith("/");
			while (rest.Length > 0)
			{
				if (rest.StartsWith("//")) { descendant = true; rest = rest.Substring(2); continue; }
				if (rest.StartsWith("/")) { rest = rest.Substring(1); continue; }
				int end = rest.IndexOf('/');
				string name = end < 0 ? rest : rest.Substring(0, end);
				rest = end < 0 ? "" : rest.Substring(end);
				int colon = name.IndexOf(':');
				// Only element names and * become steps, with any prefix cut off, so a step
				// matches a local name in any namespace; the GotDotNet XPathReader also takes
				// attribute steps and predicates.
				_steps.Add(new KeyValuePair<string, bool>(colon >= 0 ? name.Substring(colon + 1) : name, descendant));
				descendant = false;
			}
		}

		private static XmlReaderSettings Settings()
		{
			return new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Ignore };
		}

		/// <summary>Reads on until an element matching the path is reached; false at the end of the document.</summary>
		public bool ReadUntilMatch()
		{
			while (Read())
				if (_reader.NodeType == XmlNodeType.Element && Matches(_steps.Count - 1, _path.Count - 1)) return true;
			return false;
		}

		private bool Matches(int step, int depth)
		{
			if (step < 0) return depth < 0;
			if (depth < 0) return false;
			string name = _steps[step].Key;
			bool nameOk = name == "*" || name == _path[depth];
			if (nameOk && _steps[step].Value)
			{
				for (int d = depth - 1; d >= -1; d--) if (Matches(step - 1, d)) return true;
				return false;
			}
			return nameOk && Matches(step - 1, depth - 1);
		}

		public override bool Read()
		{
			if (_reader.NodeType == XmlNodeType.Element && _reader.IsEmptyElement && _path.Count > _reader.Depth) _path.RemoveAt(_path.Count - 1);
			if (!_reader.Read()) return false;
			if (_reader.NodeType == XmlNodeType.Element)
			{
				while (_path.Count > _reader.Depth) _path.RemoveAt(_path.Count - 1);
				_path.Add(_reader.LocalName);
			}
			else if (_reader.NodeType == XmlNodeType.EndElement)
			{
				while (_path.Count > _reader.Depth) _path.RemoveAt(_path.Count - 1);
			}
			return true;
		}

		public override void Close() { _reader.Close(); }

		public override int AttributeCount => _reader.AttributeCount;
		public override string BaseURI => _reader.BaseURI;
		public override int Depth => _reader.Depth;
		public override bool EOF => _reader.EOF;
		public override bool IsEmptyElement => _reader.IsEmptyElement;
		public override string LocalName => _reader.LocalName;
		public override string NamespaceURI => _reader.NamespaceURI;
		public override XmlNameTable NameTable => _reader.NameTable;
		public override XmlNodeType NodeType => _reader.NodeType;
		public override string Prefix => _reader.Prefix;
		public override ReadState ReadState => _reader.ReadState;
		public override string Value => _reader.Value;
		public override string GetAttribute(int i) => _reader.GetAttribute(i);
		public override string GetAttribute(string name) => _reader.GetAttribute(name);
		public override string GetAttribute(string name, string namespaceURI) => _reader.GetAttribute(name, namespaceURI);
		public override string LookupNamespace(string prefix) => _reader.LookupNamespace(prefix);
		public override bool MoveToAttribute(string name) => _reader.MoveToAttribute(name);
		public override bool MoveToAttribute(string name, string ns) => _reader.MoveToAttribute(name, ns);
		public override bool MoveToElement() => _reader.MoveToElement();
		public override bool MoveToFirstAttribute() => _reader.MoveToFirstAttribute();
		public override bool MoveToNextAttribute() => _reader.MoveToNextAttribute();
		public override bool ReadAttributeValue() => _reader.ReadAttributeValue();
		public override void ResolveEntity() => _reader.ResolveEntity();
	}
}
