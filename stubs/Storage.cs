// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Storage, which MonoGame
// dropped. A device is a root folder, connected while that folder exists;
// a container is a folder under the root, made when it is opened.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
	public class StorageDevice
	{
		string m_root;

		public StorageDevice(string root)
		{
			m_root = root;
		}

		public bool IsConnected { get { return Directory.Exists(m_root); } }

		public StorageContainer OpenContainer(string name)
		{
			return new StorageContainer(System.IO.Path.Combine(m_root, name));
		}
	}

	public class StorageContainer : IDisposable
	{
		public string Path { get; private set; }

		public StorageContainer(string path)
		{
			Path = path;
			Directory.CreateDirectory(path);
		}

		public void Dispose()
		{
		}
	}
}
