// Stand-in for UnityEngine.TextAsset: a text or binary resource file kept in memory.
using System.Text;
namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        private string _text;

        public TextAsset() : this("") { }
        public TextAsset(string text) { _text = text ?? ""; _bytes = Encoding.UTF8.GetBytes(_text); }
        public TextAsset(byte[] bytes) { _bytes = bytes ?? new byte[0]; }

        public string text { get { return _text ?? (_text = Encoding.UTF8.GetString(_bytes)); } }
        public byte[] bytes { get { return _bytes; } }
        public override string ToString() { return text; }
    }
}
