// Stand-in for the Syncfusion library, written from the Shell's (TorlaRo) calls: a key -> object store
// kept in a stream, written with the framework's BinaryFormatter or as XML (XmlSerializer).

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Syncfusion.Runtime.Serialization
{
	/// <summary>Format of the stream an AppStateSerializer reads and writes.</summary>
	public enum SerializeMode
	{
		BinaryFmtStream,
		XMLFmtStream
	}

	/// <summary>
	/// Keeps objects under string keys. The constructor takes what the stream holds from its current
	/// position (the stream may be closed afterwards); DeserializeObject reads from it, SerializeObject
	/// sets a key, PersistNow writes the keys set and read so far to the stream at its current position.
	/// </summary>
	public class AppStateSerializer
	{
		private const string EntryElement = "AppState";

		private readonly SerializeMode _mode;
		private readonly Stream _stream;
		private readonly byte[] _data;
		private readonly Dictionary<string, object> _store = new Dictionary<string, object>();
		private bool _loaded;

		public AppStateSerializer(SerializeMode mode, Stream stream)
		{
			_mode = mode;
			_stream = stream;
			var buffer = new MemoryStream();
			if (stream != null && stream.CanRead)
			{
				stream.CopyTo(buffer);
			}
			_data = buffer.ToArray();
		}

		public void SerializeObject(string key, object value)
		{
			_store[key] = value;
		}

		/// <summary>The object stored under the key, or null.</summary>
		public object DeserializeObject(string key)
		{
			Load();
			object value;
			return _store.TryGetValue(key, out value) ? value : null;
		}

		public void PersistNow()
		{
			if (_mode == SerializeMode.BinaryFmtStream)
			{
				new BinaryFormatter().Serialize(_stream, _store);
				return;
			}
			var settings = new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment, Encoding = new UTF8Encoding(false), CloseOutput = false };
			using (var writer = XmlWriter.Create(_stream, settings))
			{
				var noNamespaces = new XmlSerializerNamespaces();
				noNamespaces.Add("", "");
				foreach (var entry in _store)
				{
					writer.WriteStartElement(EntryElement);
					writer.WriteAttributeString("Key", entry.Key);
					if (entry.Value != null)
					{
						writer.WriteAttributeString("Type", entry.Value.GetType().AssemblyQualifiedName);
						new XmlSerializer(entry.Value.GetType()).Serialize(writer, entry.Value, noNamespaces);
					}
					writer.WriteEndElement();
				}
			}
		}

		// Reads the stream's content once; keys set before keep their new value.
		private void Load()
		{
			if (_loaded)
			{
				return;
			}
			_loaded = true;
			if (_data.Length == 0)
			{
				return;
			}
			using (var input = new MemoryStream(_data))
			{
				if (_mode == SerializeMode.BinaryFmtStream)
				{
					foreach (var entry in (Dictionary<string, object>)new BinaryFormatter().Deserialize(input))
					{
						if (!_store.ContainsKey(entry.Key))
						{
							_store[entry.Key] = entry.Value;
						}
					}
					return;
				}
				using (var reader = XmlReader.Create(input, new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment }))
				{
					while (reader.ReadToFollowing(EntryElement))
					{
						var key = reader.GetAttribute("Key");
						var typeName = reader.GetAttribute("Type");
						object value = null;
						if (typeName != null && !reader.IsEmptyElement)
						{
							reader.ReadStartElement();
							reader.MoveToContent();
							value = new XmlSerializer(Type.GetType(typeName, true)).Deserialize(reader);
						}
						if (!_store.ContainsKey(key))
						{
							_store[key] = value;
						}
					}
				}
			}
		}
	}
}
