/*
 * Builds Wavefront OBJ text from a mesh. A Unity Mesh yields normals, UVs and one face block per
 * submesh, while bare vertex and triangle arrays yield positions and faces only. The file variants
 * write that same text to a path.
 */
using UnityEngine;

using System.IO;
using System.Text;
using System.Globalization;

namespace Pathfinding.Serialize {
	public class ObjExporter {
		public static string MeshToString (Mesh m) {
			
			StringBuilder sb = new StringBuilder();
			
			sb.Append("g ").Append(m.name).Append("\n");
			foreach(Vector3 v in m.vertices) {
				// Invariant culture keeps the decimal point a dot whatever the system locale.
				sb.Append(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}\n",v.x,v.y,v.z));
			}
			sb.Append("\n");
		
			foreach(Vector3 v in m.normals) {
				sb.Append(string.Format(CultureInfo.InvariantCulture, "vn {0} {1} {2}\n",v.x,v.y,v.z));
			}
			sb.Append("\n");
		
		
			// m.uv holds Vector2 values widened to Vector3 here; only x and y are written.
			foreach(Vector3 v in m.uv) {
				sb.Append(string.Format(CultureInfo.InvariantCulture, "vt {0} {1}\n",v.x,v.y));
			}
			
			// Each submesh's faces follow a blank line, with no material or group name between
			// them.
			for (int material=0; material < m.subMeshCount; material++) {
				sb.Append("\n");
				int[] triangles = m.GetTriangles (material);
				for (int i=0;i<triangles.Length;i+=3) {
					// OBJ indices start at 1, so each 0-based triangle index is shifted, and the
					// same index serves position, UV and normal.
					sb.Append(string.Format("f {0}/{0}/{0} {1}/{1}/{1} {2}/{2}/{2}\n", 
			                    triangles[i]+1, triangles[i+1]+1, triangles[i+2]+1));
				}
			}
			
			
			return sb.ToString();
		}

		public static string MeshToString (Vector3[] vertices, int[] triangles) {
			
			StringBuilder sb = new StringBuilder();
			
			foreach(Vector3 v in vertices) {
				sb.Append(string.Format(CultureInfo.InvariantCulture, "v {0} {1} {2}\n",v.x,v.y,v.z));
			}
			
			for (int i=0;i<triangles.Length;i+=3) {
				// Faces list positions only, matching the vertex-only output above.
				sb.Append(string.Format("f {0} {1} {2}\n", 
		                    triangles[i]+1, triangles[i+1]+1, triangles[i+2]+1));
			}
			
			
			return sb.ToString();
		}
		
		public static void MeshToFile (Mesh m, string filename) {
			using (StreamWriter sw = new StreamWriter(filename)) 
			{
				sw.Write(MeshToString(m));
			}
		}

		public static void MeshToFile (Vector3[] vertices, int[] triangles, string filename) {
			using (StreamWriter sw = new StreamWriter(filename)) 
			{
				sw.Write(MeshToString(vertices, triangles));
			}
		}
	}
}
