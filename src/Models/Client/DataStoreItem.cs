/*
 * Keyed byte payload with a version, whose data can be set or read as UTF-8 text; key and version
 * stay fixed while data can be replaced.
 */
using System.Text;

namespace Platform.Sdk.Models.Client {
	public class DataStoreItem {
		public string key { get; }
		public byte[] data { get; private set; }
		public long version { get; }

		public DataStoreItem(string key, byte[] data, long version = 0) {
			this.key = key;
			// A null array becomes an empty one, so ToString and AsString work on it.
			this.data = data ?? new byte[0];
			this.version = version;
		}

		/// <summary>
		/// Unlike the byte constructor, a null string is not replaced; UTF8.GetBytes throws on
		/// null.
		/// </summary>
		public DataStoreItem(string key, string data, long version = 0) {
			this.key = key;
			this.data = Encoding.UTF8.GetBytes(data);
			this.version = version;
		}

		public void SetDataFromString(string data) {
			this.data = Encoding.UTF8.GetBytes(data);
		}

		public string AsString() {
			return Encoding.UTF8.GetString(data);
		}

		public override string ToString() {
			return string.Format("{0}, {1} bytes, version: {2}", key, data.Length, version);
		}
	}
}
