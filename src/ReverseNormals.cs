/*
 * Turns the mesh inside out at start by negating every normal and reversing the winding of every
 * triangle in every submesh, then gives any MeshCollider the changed mesh.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class ReverseNormals : MonoBehaviour 
{
	void Start () 
	{
		MeshFilter filter = GetComponent(typeof(MeshFilter))as MeshFilter;
		if(filter != null)
		{
			// Reading filter.mesh gives this object its own mesh copy, so the shared asset is not
			// altered.
			Mesh mesh = filter.mesh;
			
			Vector3[] normals_ = mesh.normals;
			for(int i = 0;i<normals_.Length;i++)
				normals_[i] = -normals_[i];
			mesh.normals = normals_;
			
			for(int m = 0;m<mesh.subMeshCount;m++)
			{
				int[] triangles_ = mesh.GetTriangles(m);
				
				for(int i=0;i<triangles_.Length;i+=3)
				{
					// Swapping the first two indices reverses winding, for example (0,1,2) becomes
					// (1,0,2).
					int temp = triangles_[i + 0];
					triangles_[i + 0] = triangles_[i + 1];
					triangles_[i + 1] = temp;
				}
				mesh.SetTriangles(triangles_,m);
			}
		}
		
		var meshColl = this.GetComponent<MeshCollider>();
		if (meshColl) {
			meshColl.sharedMesh = filter.mesh;
		}
	}
}
