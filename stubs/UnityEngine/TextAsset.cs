// Stand-in for UnityEngine.TextAsset (Unity is not on this machine): a text or binary file loaded by Resources.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes;

		internal TextAsset(string _name, byte[] _bytes) { name = _name; m_bytes = _bytes; }

		// without a UTF-8 byte order mark
		public string text { get { return new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}
}
