/*
 * Reads persisted settings from an XML stream by walking a forward-only XmlReader, and supplies
 * the node lookup, value and attribute hooks of its text-reading base class. The reader's position
 * is the shared state: FindNode, GetElementValue, ExpandNode, CollapseNode and the child
 * enumerator all move it. The wasContent flag marks that the reader still sits on a start element
 * that was already matched, so the next lookup steps past it first. Start has to run before the
 * hooks, because it reads the root element's Culture attribute and then moves onto the first node
 * inside the root.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Globalization;

namespace SysaVo.WinForms.Internal
{
	[CLSCompliant(false)]
	public sealed class PersistXmlRead : PersistTextRead
	{
		private XmlReader reader;
		/// <summary>
		/// When true, the reader is still on a start element that was already matched or expanded,
		/// so the next FindNode or CollapseNode reads one node before it looks at anything.
		/// </summary>
		private bool wasContent;

		public PersistXmlRead(Stream stream, CultureInfo culture)
		{
			XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
			xmlReaderSettings.IgnoreWhitespace = true;
			xmlReaderSettings.IgnoreComments = true;
			// With character checking off, characters outside the XML range load instead of
			// throwing.
			xmlReaderSettings.CheckCharacters = false;
			xmlReaderSettings.CloseInput = true;
			this.reader = XmlReader.Create(stream, xmlReaderSettings);
			this.Culture = culture;
		}

		public override bool Start(object mainObject, string signature)
		{
			if(!base.Start(mainObject, signature))
				return false;

			reader.MoveToContent();
			string cultureName = reader.GetAttribute("Culture");

			if(!String.IsNullOrEmpty(cultureName))
				Culture = new CultureInfo(cultureName);

			reader.Read();
			return true;
		}

		protected override object FindNode(string name)
		{
			if(wasContent)
			{
				wasContent = false;

				if(!reader.Read())
					return null;
			}

			if(reader.MoveToContent() == XmlNodeType.Element)
			{
				// Names match without regard to case. A mismatch leaves the reader where it is, so
				// the caller can try another name. The name string itself serves as the node, and
				// GetNodeName casts it back.
				if(String.Equals(name, reader.Name, StringComparison.OrdinalIgnoreCase))
				{
					wasContent = true;
					return name;
				}
				else
					return null;
			}
			else
				return null;
		}

		protected override string GetElementValue(string name)
		{
			string textValue = null;

			if(name != null)
			{
				if(FindNode(name) == null)
					return null;
			}

			reader.MoveToContent();

			if(reader.IsEmptyElement)
				return null;

			// Reading past the start tag uses up the matched element, so the pending step flagged
			// by wasContent no longer applies.
			reader.Read();
			wasContent = false;

			if(reader.MoveToContent() != XmlNodeType.Text)
				return null;

			textValue = reader.Value;

			if(name != null)
			{
				// When a name was given, this skips to the element's end tag and reads past it,
				// leaving the reader on whatever follows the element.
				while(reader.Read())
				{
					if(reader.MoveToContent() == XmlNodeType.EndElement)
					{
						reader.Read();
						break;
					}
				}
			}
			return textValue;
		}

		protected override object ExpandNode(object node)
		{
			wasContent = true;
			return node;
		}

		protected override void CollapseNode(object oldValue)
		{
			if(oldValue != null)
			{
				if(wasContent)
				{
					wasContent = false;

					if(!reader.Read())
						return;
				}

				// Skips text and other nodes until the reader reaches an end tag or an element
				// start.
				while(reader.MoveToContent() != XmlNodeType.EndElement && !reader.IsStartElement() && !reader.IsEmptyElement)
				{
					if(!reader.Read())
						return;
				}

				wasContent = String.Equals((string)oldValue, reader.Name, StringComparison.OrdinalIgnoreCase);
			}
		}

		protected override string GetNodeName(object node)
		{
			return (string)node;
		}

		protected override string GetAttributeValue(string name)
		{
		  return reader.GetAttribute(name);
		}

		protected override IEnumerable Childs
		{
			get
			{
				return new ChildNodeEnumerator(reader);
			}
		}

		private sealed class ChildNodeEnumerator : IEnumerator, IEnumerable
		{
			private XmlReader reader;

			public ChildNodeEnumerator(XmlReader reader)
			{
				this.reader = reader;
			}

			object IEnumerator.Current
			{
				get
				{
					return reader.Name;
				}
			}

			bool IEnumerator.MoveNext()
			{
				// Each call advances the shared reader. An end tag stops the enumeration, and so
				// does an empty element with no attributes.
				while(reader.Read())
					if(reader.MoveToContent() == XmlNodeType.EndElement)
						return false;
					else
						if (reader.IsEmptyElement)
							return (reader.AttributeCount > 0);
						else
							return true;

				return false;
			}
			
			void IEnumerator.Reset()
			{
				throw new NotSupportedException();
			}

			public IEnumerator GetEnumerator()
			{
				return this;
			}
		}
		
		protected override void CloseValue(object oldValue)
		{
		}
		
		public override void Close()
		{
			if(reader != null)
				reader.Close();
			
			base.Close();
		}
	}
}
