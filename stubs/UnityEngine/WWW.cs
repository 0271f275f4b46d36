// Stand-in for Unity's WWW, AssetBundle, Caching and Resources: a real HTTP GET or file:// read in the background; bundles are the host's.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine {
	public class WWW : IDisposable {
		readonly string url;
		volatile bool done;
		byte[] data = new byte[0];
		long received, total = -1;
		string failure;
		AssetBundle bundle;

		public WWW(string url) {
			this.url = url;
			new Thread(Fetch) { IsBackground = true }.Start();
		}

		/// <summary>
		/// The version is ignored and nothing is cached here, so each call starts a new download,
		/// where Unity reuses a cached bundle of the same version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		void Fetch() {
			try {
				if (url.StartsWith("file://")) {
					data = File.ReadAllBytes(url.Substring("file://".Length));
				} else {
					HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
					request.Proxy = null;
					using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
					using (Stream body = response.GetResponseStream()) {
						total = response.ContentLength;
						MemoryStream all = new MemoryStream();
						byte[] buffer = new byte[8192];
						for (int n; (n = body.Read(buffer, 0, buffer.Length)) > 0; received += n) all.Write(buffer, 0, n);
						data = all.ToArray();
					}
				}
			} catch (WebException e) {
				HttpWebResponse response = e.Response as HttpWebResponse;
				failure = response != null ? (int)response.StatusCode + " " + response.StatusDescription : e.Message;
			} catch (Exception e) {
				failure = e.Message;
			}
			done = true;
		}

		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : total > 0 ? (float)received / total : 0f; } }
		// null until done, and on success.
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		// The objects the host registered under the URL's file name (Host.bundles), else a blank placeholder prefab named after it.
		public AssetBundle assetBundle {
			get {
				if (bundle == null) {
					string file = url.Substring(url.LastIndexOf('/') + 1);
					if (!Host.bundles.ContainsKey(file)) Host.RegisterBundle(file, new GameObject(file));
					bundle = new AssetBundle(Host.bundles[file]);
				}
				return bundle;
			}
		}

		public void Dispose() {}
	}

	public class AssetBundle : Object {
		readonly Object[] assets;

		internal AssetBundle(Object[] assets) { this.assets = assets; }

		public Object mainAsset { get { return assets[0]; } }
		public Object[] LoadAll() { return (Object[])assets.Clone(); }
		public void Unload(bool unloadAllLoadedObjects) {}
	}

	public static class Caching {
		public static bool ready { get { return true; } }
		public static bool CleanCache() { return true; }
	}

	public static class Resources {
		/// <summary>
		/// Returns an operation that is already done and unloads nothing, where Unity frees unused
		/// assets over the following frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
		public static void UnloadAsset(Object assetToUnload) {}
	}
}
